// Stand-in for the OpenMI 1.0 SDK: only the members that are called.
using System.Collections;
using System.Collections.Generic;
using org.OpenMI.Backbone;
using org.OpenMI.Standard;

namespace org.OpenMI.Standard
{
	public enum ValueType { Scalar, Vector }
	public enum ElementType { IDBased }
	public enum DimensionBase { Length, Mass, Time, ElectricCurrent, Temperature, AmountOfSubstance, LuminousIntensity }
	public interface ITime { }
	public interface ITimeStamp : ITime { double ModifiedJulianDay { get; } }
	public interface ITimeSpan : ITime { ITimeStamp Start { get; } ITimeStamp End { get; } }
	public interface IValueSet { int Count { get; } bool IsValid(int elementIndex); }
	public interface IScalarSet : IValueSet { double GetScalar(int elementIndex); }
	public interface IArgument { string Key { get; } string Value { get; } }
	public interface ILinkableComponent { IValueSet GetValues(ITime time, string LinkID); }
}

namespace org.OpenMI.Backbone
{
	public class SpatialReference { }

	public class ElementSet
	{
		public string Description, ID;
		public ElementSet(string description, string id, ElementType elementType, SpatialReference spatialReference) { Description = description; ID = id; }
	}

	public class Unit(string id, double conversionFactorToSI, double offSetToSI, string description)
	{
		public string ID = id, Description = description;
		public double ConversionFactorToSI = conversionFactorToSI, OffSetToSI = offSetToSI;
	}

	public class Dimension
	{
		double[] _powers = new double[7];
		public void SetPower(DimensionBase baseQuantity, double power) { _powers[(int) baseQuantity] = power; }
		public double GetPower(DimensionBase baseQuantity) { return _powers[(int) baseQuantity]; }
	}

	public class Quantity(Unit unit, string description, string id, ValueType valueType, Dimension dimension)
	{
		public Unit Unit = unit;
		public string Description = description, ID = id;
		public ValueType ValueType = valueType;
		public Dimension Dimension = dimension;
	}

	public class ExchangeItem { public ElementSet ElementSet; public Quantity Quantity; }
	public class InputExchangeItem : ExchangeItem { }
	public class OutputExchangeItem : ExchangeItem { }

	public class TimeStamp(double modifiedJulianDay) : ITimeStamp { public double ModifiedJulianDay { get; } = modifiedJulianDay; }
	public class TimeSpan(ITimeStamp start, ITimeStamp end) : ITimeSpan { public ITimeStamp Start { get; } = start; public ITimeStamp End { get; } = end; }
	public class Argument(string key, string value) : IArgument { public string Key { get; } = key; public string Value { get; } = value; }

	public class ScalarSet(double[] values) : IScalarSet
	{
		public int Count { get { return values.Length; } }
		// -999 is the SDK's default missing value
		public bool IsValid(int elementIndex) { return values[elementIndex] != -999; }
		public double GetScalar(int elementIndex) { return values[elementIndex]; }
	}

	public class Link
	{
		public string ID;
		public ILinkableComponent SourceComponent, TargetComponent;
		public Quantity SourceQuantity, TargetQuantity;
		public ElementSet SourceElementSet, TargetElementSet;
	}
}

namespace org.OpenMI.Utilities.Wrapper
{
	public interface IRunEngine
	{
		void Initialize(Hashtable properties);
		string GetComponentID();
		string GetComponentDescription();
		ITime GetCurrentTime();
		ITimeStamp GetEarliestNeededTime();
		ITime GetInputTime(string QuantityID, string ElementSetID);
		double GetMissingValueDefinition();
		IValueSet GetValues(string QuantityID, string ElementSetID);
		void SetValues(string QuantityID, string ElementSetID, IValueSet values);
		bool PerformTimeStep();
		void Finish();
		void Dispose();
	}

	public interface IEngine : IRunEngine
	{
		string GetModelID();
		string GetModelDescription();
		ITimeSpan GetTimeHorizon();
		int GetInputExchangeItemCount();
		InputExchangeItem GetInputExchangeItem(int exchangeItemIndex);
		int GetOutputExchangeItemCount();
		OutputExchangeItem GetOutputExchangeItem(int exchangeItemIndex);
	}

	public abstract class LinkableEngine : ILinkableComponent
	{
		protected IRunEngine _engineApiAccess;
		List<Link> _links = new List<Link>();

		protected abstract void SetEngineApiAccess();

		IEngine Engine { get { return (IEngine) _engineApiAccess; } }

		public void Initialize(IArgument[] properties)
		{
			SetEngineApiAccess();
			Hashtable table = new Hashtable();
			foreach (IArgument argument in properties)
				table[argument.Key] = argument.Value;
			_engineApiAccess.Initialize(table);
		}

		public string ComponentID { get { return _engineApiAccess.GetComponentID(); } }
		public string ComponentDescription { get { return _engineApiAccess.GetComponentDescription(); } }
		public string ModelID { get { return Engine.GetModelID(); } }
		public string ModelDescription { get { return Engine.GetModelDescription(); } }
		public ITimeSpan TimeHorizon { get { return Engine.GetTimeHorizon(); } }
		public ITimeStamp EarliestInputTime { get { return _engineApiAccess.GetEarliestNeededTime(); } }
		public int InputExchangeItemCount { get { return Engine.GetInputExchangeItemCount(); } }
		public int OutputExchangeItemCount { get { return Engine.GetOutputExchangeItemCount(); } }
		public InputExchangeItem GetInputExchangeItem(int index) { return Engine.GetInputExchangeItem(index); }
		public OutputExchangeItem GetOutputExchangeItem(int index) { return Engine.GetOutputExchangeItem(index); }
		public void AddLink(Link link) { _links.Add(link); }

		/// <summary>
		/// This stub steps the engine until it reaches the requested time and then returns the
		/// engine's current output as it stands. The OpenMI SDK's LinkableEngine instead buffers
		/// output values and interpolates them to the requested time.
		/// </summary>
		public IValueSet GetValues(ITime time, string LinkID)
		{
			// the SDK takes times within a tenth of a second as equal
			while (((ITimeStamp) time).ModifiedJulianDay - ((ITimeStamp) _engineApiAccess.GetCurrentTime()).ModifiedJulianDay > 0.1 / 86400)
			{
				foreach (Link link in _links.FindAll(l => l.TargetComponent == this))
				{
					IScalarSet values = (IScalarSet) link.SourceComponent.GetValues(_engineApiAccess.GetInputTime(link.TargetQuantity.ID, link.TargetElementSet.ID), link.ID);
					double[] scalars = new double[values.Count];
					for (int i = 0; i < scalars.Length; i++)
						scalars[i] = values.IsValid(i) ? values.GetScalar(i) : _engineApiAccess.GetMissingValueDefinition();
					_engineApiAccess.SetValues(link.TargetQuantity.ID, link.TargetElementSet.ID, new ScalarSet(scalars));
				}
				if (!_engineApiAccess.PerformTimeStep())
					break;
			}
			Link output = _links.Find(l => l.ID == LinkID);
			return _engineApiAccess.GetValues(output.SourceQuantity.ID, output.SourceElementSet.ID);
		}

		public void Finish() { _engineApiAccess.Finish(); }
		public void Dispose() { _engineApiAccess.Dispose(); }
	}
}
