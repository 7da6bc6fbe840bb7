/*
 * Runs the STOAT component as an OpenMI host. It reads key/value arguments from the XML file named
 * by the first command-line argument and initializes the component. It then prints the component's
 * descriptions, exchange items and time horizon. Next it links an Inflow source built from the
 * remaining command-line numbers and prints the effluent for each hour of the horizon. Arguments,
 * Link and Effluent are public, and the tests reuse them.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ObleLio.OMI;
using org.OpenMI.Backbone;
using org.OpenMI.Standard;

// Plays the OpenMI host that runs ObleLio.OMI.STOAT linked.
public static class Program
{
	/// <summary>
	/// Argument elements are found at any depth in the root element's namespace; a missing Key or
	/// Value attribute becomes null through the string cast.
	/// </summary>
	public static IArgument[] Arguments(string omiFile)
	{
		XElement omi = XElement.Load(omiFile);
		return omi.Descendants(omi.Name.Namespace + "Argument").Select(a => new Argument((string) a.Attribute("Key"), (string) a.Attribute("Value"))).ToArray();
	}

	public static void Link(STOAT stoat, ILinkableComponent inflow)
	{
		// Only the first input and first output item are linked. "inflow" feeds the input from the
		// given source, and "effluent" has no target; Effluent reads the output by that link ID.
		ExchangeItem input = stoat.GetInputExchangeItem(0), output = stoat.GetOutputExchangeItem(0);
		stoat.AddLink(new Link { ID = "inflow", SourceComponent = inflow, TargetComponent = stoat, TargetQuantity = input.Quantity, TargetElementSet = input.ElementSet });
		stoat.AddLink(new Link { ID = "effluent", SourceComponent = stoat, SourceQuantity = output.Quantity, SourceElementSet = output.ElementSet });
	}

	public static double Effluent(STOAT stoat, double time)
	{
		// Only the first element of the returned set is read.
		return ((IScalarSet) stoat.GetValues(new TimeStamp(time), "effluent")).GetScalar(0);
	}

	static string Date(double modifiedJulianDay)
	{
		// Days are counted from the modified Julian day epoch and rounded to whole minutes, so a
		// fraction of 0.5 day adds 720 minutes.
		return new DateTime(1858, 11, 17).AddMinutes(Math.Round(modifiedJulianDay * 1440)).ToString("yyyy-MM-dd HH:mm");
	}

	static void Print(ExchangeItem item)
	{
		Quantity quantity = item.Quantity;
		Unit unit = quantity.Unit;
		// Each base dimension is printed with its power, so a flow in m3/d shows Length^3 and
		// Time^-1.
		Console.WriteLine($"{item.GetType().Name} {item.ElementSet.ID} ({item.ElementSet.Description}): {quantity.ID} ({quantity.Description}) in {unit.ID} ({unit.Description}) x {unit.ConversionFactorToSI} + {unit.OffSetToSI} to SI, " + string.Join(" ", Enum.GetValues<DimensionBase>().Select(d => d + "^" + quantity.Dimension.GetPower(d))));
	}

	public static int Main(string[] args)
	{
		STOAT stoat = new STOAT();
		try
		{
			// A missing args[0], an unreadable file or a failing Initialize all land here and exit
			// with 1.
			stoat.Initialize(Arguments(args[0]));
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
		Console.WriteLine($"{stoat.ComponentID}: {stoat.ComponentDescription}\n{stoat.ModelID}: {stoat.ModelDescription}");
		for (int i = 0; i < stoat.InputExchangeItemCount; i++)
			Print(stoat.GetInputExchangeItem(i));
		for (int i = 0; i < stoat.OutputExchangeItemCount; i++)
			Print(stoat.GetOutputExchangeItem(i));
		double start = stoat.TimeHorizon.Start.ModifiedJulianDay, end = stoat.TimeHorizon.End.ModifiedJulianDay;
		Console.WriteLine($"time horizon {Date(start)} to {Date(end)}");
		// double.Parse uses the current culture, and its exceptions are not caught.
		Link(stoat, new Inflow(start, args.Skip(1).Select(double.Parse).ToArray()));
		// The loop runs hourly from one hour after the start. The 0.001-day slack keeps the last
		// hour despite rounding error from adding 1/24 repeatedly, giving 24 lines for a one-day
		// horizon.
		for (double time = start + 1 / 24.0; time < end + 0.001; time += 1 / 24.0)
			Console.WriteLine($"{Date(time)} {Effluent(stoat, time)}");
		// Finish is called before Dispose.
		stoat.Finish();
		stoat.Dispose();
		return 0;
	}
}

public class Inflow : ILinkableComponent
{
	/// <summary>
	/// Modified Julian day of hour zero.
	/// </summary>
	double _start;
	/// <summary>
	/// One flow per hour, with the first flow used for hour 1.
	/// </summary>
	double[] _flows;

	public Inflow(double start, double[] flows)
	{
		_start = start;
		_flows = flows;
	}

	// a flow an hour, the last one repeated
	public IValueSet GetValues(ITime time, string LinkID)
	{
		// Elapsed days times 24, rounded, gives the hour. Start + 1/24 gives hour 1 and _flows[0],
		// and hours past the array end reuse the last flow. Hour 0, or an empty array, indexes -1
		// and throws.
		int hour = (int) Math.Round((((ITimeStamp) time).ModifiedJulianDay - _start) * 24);
		return new ScalarSet(new double[] { _flows[Math.Min(hour, _flows.Length) - 1] });
	}
}
