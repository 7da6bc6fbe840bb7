/*
 * Tests the STOAT component using the STOAT.omi argument file and the Program helpers. Each test
 * builds a freshly initialized component linked to an Inflow whose hour zero is Start. The tests
 * check descriptions, exchange items and the time horizon, then effluent read through the link,
 * including after Finish.
 */
using System;
using System.Linq;
using ObleLio.OMI;
using org.OpenMI.Backbone;
using org.OpenMI.Standard;
using Xunit;

public class STOATTests
{
	/// <summary>
	/// Modified Julian day expected as the horizon start; it is also the Inflow's hour zero.
	/// </summary>
	const double Start = 53371;

	static IArgument[] Arguments()
	{
		// Climbs four directories from the test output directory to reach the .omi file in the
		// source tree.
		return Program.Arguments(AppContext.BaseDirectory + "../../../../src/ObleLio/OMI_Wrappers/STOAT.omi");
	}

	static STOAT Linked(params double[] flows)
	{
		STOAT stoat = new STOAT();
		stoat.Initialize(Arguments());
		Program.Link(stoat, new Inflow(Start, flows));
		return stoat;
	}

	[Fact]
	public void InitialiseAndDescribe()
	{
		STOAT stoat = Linked();
		Assert.Equal(("STOAT 5", "STOAT 5 wastewater treatment works simulator", "OpenMI run", "Works 1, run 2 in STOAT.mdb"), (stoat.ComponentID, stoat.ComponentDescription, stoat.ModelID, stoat.ModelDescription));
		// Replacing only WorksID with non-numeric text makes Initialize throw FormatException.
		Assert.Throws<FormatException>(() => new STOAT().Initialize(Arguments().Select(a => a.Key == "WorksID" ? new Argument("WorksID", "abc") : a).ToArray()));
	}

	[Fact]
	public void ExchangeItems()
	{
		STOAT stoat = Linked();
		Assert.Equal((1, 1), (stoat.InputExchangeItemCount, stoat.OutputExchangeItemCount));
		ExchangeItem input = stoat.GetInputExchangeItem(0), output = stoat.GetOutputExchangeItem(0);
		Assert.Equal(("Inlet", "Works inlet", "Outlet", "Final effluent"), (input.ElementSet.ID, input.ElementSet.Description, output.ElementSet.ID, output.ElementSet.Description));
		foreach (Quantity quantity in new[] { input.Quantity, output.Quantity })
		{
			Assert.Equal(("Flow", "Flow", "Scalar", "m3/d", "cubic metres per day", 1.0 / 86400, 0.0), (quantity.ID, quantity.Description, $"{quantity.ValueType}", quantity.Unit.ID, quantity.Unit.Description, quantity.Unit.ConversionFactorToSI, quantity.Unit.OffSetToSI));
			// Powers are listed in DimensionBase order, so m3/d is Length^3 Time^-1 and zero
			// elsewhere.
			Assert.Equal(new double[] { 3, 0, -1, 0, 0, 0, 0 }, Enum.GetValues<DimensionBase>().Select(quantity.Dimension.GetPower));
		}
	}

	[Fact]
	public void Time()
	{
		STOAT stoat = Linked();
		Assert.Equal((Start, Start + 1, Start), (stoat.TimeHorizon.Start.ModifiedJulianDay, stoat.TimeHorizon.End.ModifiedJulianDay, stoat.EarliestInputTime.ModifiedJulianDay));
	}

	[Fact]
	public void LinkedRun()
	{
		// The middle flow is -999. The second hour is expected to give the engine's missing value,
		// -9999, in its place. Hour 4 lies past the three flows and is expected to repeat the last
		// one, 1500.
		STOAT stoat = Linked(1200, -999, 1500);
		Assert.Equal(1200, Program.Effluent(stoat, Start + 1 / 24.0));
		Assert.Equal(-9999, Program.Effluent(stoat, Start + 2 / 24.0));
		Assert.Equal(1500, Program.Effluent(stoat, Start + 4 / 24.0));
	}

	[Fact]
	public void Finish()
	{
		STOAT stoat = Linked(1200, 1350);
		Program.Effluent(stoat, Start + 1 / 24.0);
		stoat.Finish();
		// After Finish, a later hour is expected to return the first hour's effluent, 1200, rather
		// than the second flow, 1350.
		Assert.Equal(1200, Program.Effluent(stoat, Start + 2 / 24.0));
		stoat.Dispose();
	}
}
