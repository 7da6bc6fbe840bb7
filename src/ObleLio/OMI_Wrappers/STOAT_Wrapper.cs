/*
 * Adapts a STOAT5.HarmonIT simulation object to the OpenMI wrapper interfaces, so that a
 * LinkableEngine can drive it. STOATEngine forwards each call to the HarmonIT instance and
 * converts between STOAT5 types and org.OpenMI.Backbone types: exchange items, units, dimensions,
 * times and value sets. Initialize has to run first, because it creates LSTOAT and the STOAT_In,
 * STOAT_Out and STOAT_Val helpers, and every other method dereferences LSTOAT. Values cross the
 * boundary as a single scalar at index 0. The STOAT class hands a fresh STOATEngine to
 * LinkableEngine through SetEngineApiAccess.
 */
using System;
using System.Collections;
using org.OpenMI.Backbone;
using org.OpenMI.Standard;
using org.OpenMI.Utilities.Wrapper;

namespace ObleLio.OMI
{
	/// <summary>
	/// Holds no OpenMI state of its own: element sets, quantities and times are rebuilt from
	/// HarmonIT on each request.
	/// </summary>
	public class STOATEngine: IEngine, IRunEngine
	{
		/// <summary>
		/// Stays null until IRunEngine.Initialize assigns it, so calling any other member first
		/// throws NullReferenceException.
		/// </summary>
		STOAT5.HarmonIT LSTOAT;
		STOAT5.InputExchangeItem STOAT_In;
		STOAT5.OutputExchangeItem STOAT_Out;
		/// <summary>
		/// A shared buffer: GetValues replaces it with the set HarmonIT returns, and SetValues
		/// writes into whatever object it currently refers to.
		/// </summary>
		STOAT5.IValueSet STOAT_Val;

		#region IEngine Members
		InputExchangeItem org.OpenMI.Utilities.Wrapper.IEngine.GetInputExchangeItem(int exchangeItemIndex)
		{
			InputExchangeItem LInputExchangeItem = new InputExchangeItem();
			Dimension Dim	= new Dimension();
			String Ul, Uk;
			Double CF, XF;

			// The field is overwritten on every call, and the returned OpenMI item keeps no link
			// to the STOAT5 object.
			STOAT_In = LSTOAT.GetInputExchangeItem(exchangeItemIndex);
			// build Element
			Ul = STOAT_In.Element.Description;
			Uk = STOAT_In.Element.ID;
			// The description is passed before the ID, and the set is ID-based with a default
			// SpatialReference; no elements are added here.
			LInputExchangeItem.ElementSet = new ElementSet(Ul,Uk,ElementType.IDBased, new SpatialReference());

			// build Quantity
			Uk = STOAT_In.Quantity.Unit.ID;
			Ul = STOAT_In.Quantity.Unit.Description;
			CF = STOAT_In.Quantity.Unit.ConversionFactorToSI;
			XF = STOAT_In.Quantity.Unit.OffsetToSI;
			// The constructor takes the ID, factor, offset and description, in that order. With
			// factor 1 and offset 273.15, a value of 20 maps to 293.15 in SI.
			org.OpenMI.Backbone.Unit LUnit = new org.OpenMI.Backbone.Unit (Uk,CF,XF,Ul);
			
			// Copies the power of each of the seven base dimensions one by one; for a
			// concentration in mg/l that gives Mass 1 and Length -3.
			Dim.SetPower(DimensionBase.AmountOfSubstance,STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.SUBSTANCEDIM));
			Dim.SetPower(DimensionBase.Length, STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.LENGTHDIM));
			Dim.SetPower(DimensionBase.Mass, STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.MASSDIM));
			Dim.SetPower(DimensionBase.Time, STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.TIMEDIM));
			Dim.SetPower(DimensionBase.ElectricCurrent, STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.ELECTRICCURRENTDIM));
			Dim.SetPower(DimensionBase.Temperature, STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.TEMPERATUREDIM));
			Dim.SetPower(DimensionBase.LuminousIntensity,STOAT_In.Quantity.Dimension.get_Power (STOAT5.EDimensionType.LUMINOUSINTENSITYDIM));

			Ul = STOAT_In.Quantity.Description;
			Uk = STOAT_In.Quantity.ID;
			// The quantity is always declared Scalar, which matches the single-value handling in
			// GetValues and SetValues.
			LInputExchangeItem.Quantity = new Quantity (LUnit, Ul, Uk, org.OpenMI.Standard.ValueType.Scalar,Dim);
						
			return LInputExchangeItem;
		}

		int org.OpenMI.Utilities.Wrapper.IEngine.GetInputExchangeItemCount()
		{
			return LSTOAT.GetInputExchangeItemCount();
		}

		string org.OpenMI.Utilities.Wrapper.IEngine.GetModelDescription()
		{
			return LSTOAT.GetModelDescription();
		}

		string org.OpenMI.Utilities.Wrapper.IEngine.GetModelID()
		{
			return LSTOAT.GetModelID();
		}

		/// <summary>
		/// Follows the same element, unit and dimension mapping as GetInputExchangeItem, but reads
		/// from HarmonIT's output item.
		/// </summary>
		OutputExchangeItem org.OpenMI.Utilities.Wrapper.IEngine.GetOutputExchangeItem(int exchangeItemIndex)
		{
			OutputExchangeItem LOutputExchangeItem = new OutputExchangeItem();
			Dimension Dim	= new Dimension();
			String Ul, Uk;
			Double CF, XF;

			STOAT_Out = LSTOAT.GetOutputExchangeItem(exchangeItemIndex);
			// build Element
			Ul = STOAT_Out.Element.Description;
			Uk = STOAT_Out.Element.ID;
			LOutputExchangeItem.ElementSet = new ElementSet(Ul, Uk, ElementType.IDBased, new SpatialReference());

			// build Quantity
			Uk = STOAT_Out.Quantity.Unit.ID;
			Ul = STOAT_Out.Quantity.Unit.Description;
			CF = STOAT_Out.Quantity.Unit.ConversionFactorToSI;
			XF = STOAT_Out.Quantity.Unit.OffsetToSI;
			org.OpenMI.Backbone.Unit LUnit = new org.OpenMI.Backbone.Unit (Uk,CF,XF,Ul);
			
			Dim.SetPower(DimensionBase.AmountOfSubstance,STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.SUBSTANCEDIM));
			Dim.SetPower(DimensionBase.Length, STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.LENGTHDIM));
			Dim.SetPower(DimensionBase.Mass, STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.MASSDIM));
			Dim.SetPower(DimensionBase.Time, STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.TIMEDIM));
			Dim.SetPower(DimensionBase.ElectricCurrent, STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.ELECTRICCURRENTDIM));
			Dim.SetPower(DimensionBase.Temperature, STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.TEMPERATUREDIM));
			Dim.SetPower(DimensionBase.LuminousIntensity,STOAT_Out.Quantity.Dimension.get_Power (STOAT5.EDimensionType.LUMINOUSINTENSITYDIM));

			Ul = STOAT_Out.Quantity.Description;
			Uk = STOAT_Out.Quantity.ID;
			LOutputExchangeItem.Quantity = new Quantity (LUnit, Ul, Uk, org.OpenMI.Standard.ValueType.Scalar, Dim);
									 
			return LOutputExchangeItem;
		}

		int org.OpenMI.Utilities.Wrapper.IEngine.GetOutputExchangeItemCount()
		{
			return LSTOAT.GetOutputExchangeItemCount ();
		}

		ITimeSpan org.OpenMI.Utilities.Wrapper.IEngine.GetTimeHorizon()
		{
			// The numeric Start and Finish values are passed straight to TimeStamp with no
			// conversion.
			STOAT5.ITimeSpan LTimeSpan = LSTOAT.GetTimeHorizon ();
			TimeStamp LStartTime = new TimeStamp (LTimeSpan.Start);
			TimeStamp LEndTime = new TimeStamp (LTimeSpan.Finish);
			return new org.OpenMI.Backbone.TimeSpan (LStartTime, LEndTime);
		}

		#endregion IEngine Members
			
		#region IRunEngine Members
		void org.OpenMI.Utilities.Wrapper.IRunEngine.Dispose()
		{
			LSTOAT.Dispose();
		}

		void org.OpenMI.Utilities.Wrapper.IRunEngine.Finish()
		{
			LSTOAT.Finish();
		}

		string org.OpenMI.Utilities.Wrapper.IRunEngine.GetComponentDescription()
		{
			return LSTOAT.GetComponentDescription();
		}

		string org.OpenMI.Utilities.Wrapper.IRunEngine.GetComponentID()
		{
			return LSTOAT.GetComponentID();
		}

		ITime org.OpenMI.Utilities.Wrapper.IRunEngine.GetCurrentTime()
		{
			return new TimeStamp (LSTOAT.GetCurrentTime());
		}

		ITimeStamp org.OpenMI.Utilities.Wrapper.IRunEngine.GetEarliestNeededTime()
		{
			return new TimeStamp (LSTOAT.GetEarliestNeededTime());
		}

		ITime org.OpenMI.Utilities.Wrapper.IRunEngine.GetInputTime(string QuantityID, string ElementSetID)
		{
			// QuantityID and ElementSetID are ignored, so every input link gets the same time from
			// HarmonIT.
			return new TimeStamp (LSTOAT.GetInputTime());
		}

		double org.OpenMI.Utilities.Wrapper.IRunEngine.GetMissingValueDefinition()
		{
			return LSTOAT.GetMissingValue ();
		}

		IValueSet org.OpenMI.Utilities.Wrapper.IRunEngine.GetValues(string QuantityID, string ElementSetID)
		{
			STOAT_Val = LSTOAT.GetValues (QuantityID, ElementSetID);
			// Only index 0 of the STOAT5 value set is read, so the result is always a one-element
			// ScalarSet.
			return new ScalarSet (new double[] {STOAT_Val.get_Values(0)});
		}

		void org.OpenMI.Utilities.Wrapper.IRunEngine.Initialize(Hashtable properties)
		{
			// Every key below must be present. A missing key casts to null, and the Parse calls
			// then throw ArgumentNullException. Double.Parse uses the current culture, so a
			// decimal comma or point in the config must match it.
			String Database = (String) properties["Database"];		// database name
		    Int16 WorksID = Int16.Parse ((String) properties["WorksID"]);
		    Int16 RunID = Int16.Parse ((String) properties["RunID"]);
		    Int16 OldRunID = Int16.Parse ((String) properties["OldRunID"]);
		    Int16 StartCondition = Int16.Parse ((String) properties["StartCondition"]);
		    // Boolean.Parse accepts "True" or "false" in any case; any other text throws
		    // FormatException.
		    Boolean ReuseExistingRun = Boolean.Parse ((String) properties["ReuseExistingRun"]);
			String RunName = (String) properties["RunName"];
			Double SA = Double.Parse ((String) properties["SA"]);
			Double SS = Double.Parse ((String) properties["SS"]);
			Double SI = Double.Parse ((String) properties["SI"]);
			Double XS = Double.Parse ((String) properties["XS"]);
			Double XI = Double.Parse ((String) properties["XI"]);
			Double Sol_SS = Double.Parse ((String) properties["Sol_SS"]);
			Double Sol_SI = Double.Parse ((String) properties["Sol_SI"]);
			Double Sol_SNS = Double.Parse ((String) properties["Sol_SNS"]);
			Double Sol_SNI = Double.Parse ((String) properties["Sol_SNI"]);
			Double Sol_SPS = Double.Parse ((String) properties["Sol_SPS"]);
			Double Sol_SPI = Double.Parse ((String) properties["Sol_SPI"]);
		    Double Sol_XS = Double.Parse ((String) properties["Sol_XS"]);
		    Double Sol_XI = Double.Parse ((String) properties["Sol_XI"]); 
		    Double Sol_XNS = Double.Parse ((String) properties["Sol_XNS"]);
		    Double Sol_XNI = Double.Parse ((String) properties["Sol_XNI"]);
			Double Sol_XPS = Double.Parse ((String) properties["Sol_XPS"]);
			Double Sol_XPI = Double.Parse ((String) properties["Sol_XPI"]);
			Double sol_BOD = Double.Parse ((String) properties["sol_BOD"]);
			Double deg_COD = Double.Parse ((String) properties["deg_COD"]);
			Double sol_deg_COD = Double.Parse ((String) properties["sol_deg_COD"]);
			Double par_deg_COD = Double.Parse ((String) properties["par_deg_COD"]);
			Double sBOD_sCOD = Double.Parse ((String) properties["sBOD_sCOD"]);
			Double pBOD_pCOD = Double.Parse ((String) properties["pBOD_pCOD"]);

			//Initialise HarmonIT
			LSTOAT = new STOAT5.HarmonIT();
			// Gives SetValues an existing STOAT_Val to write into even when GetValues has not yet
			// been called.
			STOAT_In = new STOAT5.InputExchangeItem();
			STOAT_Out = new STOAT5.OutputExchangeItem();
			STOAT_Val = new STOAT5.IValueSet();
			// Opens the run before the constants are set, in this order.
			LSTOAT.Initialize (Database,WorksID,RunID,OldRunID,StartCondition,ReuseExistingRun,RunName);
			// The arguments are positional and follow HarmonIT's order rather than the parse order
			// above; for example, SA is read first but passed fifth.
			LSTOAT.SetConstants (SS,SI,XS,XI,SA,Sol_SS,Sol_SI,Sol_SNS,Sol_SNI,Sol_SPS,Sol_SPI,Sol_XS,Sol_XI,Sol_XNS,Sol_XNI,Sol_XPS,Sol_XPI,sol_BOD,deg_COD,sol_deg_COD,par_deg_COD,sBOD_sCOD,pBOD_pCOD);
		}

		bool org.OpenMI.Utilities.Wrapper.IRunEngine.PerformTimeStep()
		{
			// Passes HarmonIT's boolean straight back to LinkableEngine.
			return LSTOAT.PerformTimeStep();
		}

		void org.OpenMI.Utilities.Wrapper.IRunEngine.SetValues(string QuantityID, string ElementSetID, IValueSet values)
		{
			// The cast throws InvalidCastException if the value set is not an IScalarSet, and any
			// values after index 0 are dropped.
			double LScalar = ((IScalarSet) values).GetScalar (0);
			// Writes into the shared STOAT_Val, so the value also stays in the object the last
			// GetValues returned.
			STOAT_Val.set_Values(0,LScalar);
			LSTOAT.SetValues (QuantityID, ElementSetID, STOAT_Val);
		}

		#endregion IRunEngine Members
	}

	/// <summary>
	/// Lets the OpenMI LinkableEngine machinery run the STOAT engine through the wrapper above.
	/// </summary>
	public class STOAT: LinkableEngine
	{
		protected override void SetEngineApiAccess()
		{
			// Each LinkableEngine instance gets its own STOATEngine, and through it its own
			// HarmonIT once Initialize runs.
			_engineApiAccess = new STOATEngine();
		}
	}
}
