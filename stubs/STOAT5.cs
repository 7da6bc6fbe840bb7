// Stand-in for STOAT 5's COM server (a Windows program): a day's run, an hour a step, influent to effluent.
namespace STOAT5
{
	public enum EDimensionType { LENGTHDIM, MASSDIM, TIMEDIM, ELECTRICCURRENTDIM, TEMPERATUREDIM, SUBSTANCEDIM, LUMINOUSINTENSITYDIM }
	public class Element { public string ID, Description; }
	public class Unit { public string ID, Description; public double ConversionFactorToSI, OffsetToSI; }
	public class Dimension { public double[] Powers; public double get_Power(EDimensionType dimension) { return Powers[(int) dimension]; } }
	public class Quantity { public string ID, Description; public Unit Unit; public Dimension Dimension; }
	public class ExchangeItem { public Element Element; public Quantity Quantity; }
	public class InputExchangeItem : ExchangeItem { }
	public class OutputExchangeItem : ExchangeItem { }
	public class ITimeSpan { public double Start, Finish; }

	public class IValueSet
	{
		double[] _values = new double[1];
		public double get_Values(int index) { return _values[index]; }
		public void set_Values(int index, double value) { _values[index] = value; }
	}

	public class HarmonIT
	{
		const double Start = 53371; // 2005-01-01 as a modified Julian day
		string _runName, _description;
		int _step;
		bool _finished;
		double _influent, _effluent;

		public void Initialize(string Database, short WorksID, short RunID, short OldRunID, short StartCondition, bool ReuseExistingRun, string RunName)
		{
			_runName = RunName;
			_description = "Works " + WorksID + ", run " + RunID + " in " + Database;
		}

		// no treatment is modelled
		public void SetConstants(params double[] constants) { }
		public string GetComponentID() { return "STOAT 5"; }
		public string GetComponentDescription() { return "STOAT 5 wastewater treatment works simulator"; }
		public string GetModelID() { return _runName; }
		public string GetModelDescription() { return _description; }
		public int GetInputExchangeItemCount() { return 1; }
		public int GetOutputExchangeItemCount() { return 1; }
		public InputExchangeItem GetInputExchangeItem(int index) { return new InputExchangeItem { Element = new Element { ID = "Inlet", Description = "Works inlet" }, Quantity = Flow }; }
		public OutputExchangeItem GetOutputExchangeItem(int index) { return new OutputExchangeItem { Element = new Element { ID = "Outlet", Description = "Final effluent" }, Quantity = Flow }; }

		static Quantity Flow = new Quantity { ID = "Flow", Description = "Flow", Unit = new Unit { ID = "m3/d", Description = "cubic metres per day", ConversionFactorToSI = 1.0 / 86400 }, Dimension = new Dimension { Powers = new double[] { 3, 0, -1, 0, 0, 0, 0 } } };

		public ITimeSpan GetTimeHorizon() { return new ITimeSpan { Start = Start, Finish = Start + 1 }; }
		public double GetCurrentTime() { return Start + _step / 24.0; }
		public double GetEarliestNeededTime() { return GetCurrentTime(); }
		public double GetInputTime() { return Start + (_step + 1) / 24.0; }
		public double GetMissingValue() { return -9999; }
		public void SetValues(string QuantityID, string ElementSetID, IValueSet values) { _influent = values.get_Values(0); }

		public IValueSet GetValues(string QuantityID, string ElementSetID)
		{
			IValueSet values = new IValueSet();
			values.set_Values(0, _effluent);
			return values;
		}

		public bool PerformTimeStep()
		{
			if (_finished || _step == 24)
				return false;
			_step++;
			_effluent = _influent;
			return true;
		}

		public void Finish() { _finished = true; }
		public void Dispose() { }
	}
}
