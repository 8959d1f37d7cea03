/*
 * Represents frequencies that keep the unit they were entered in (hertz, rpm or cpm) instead of
 * normalising to hertz. Each Frequency carries one of the three singleton descriptors. Arithmetic
 * converts the second operand through hertz into the first operand's unit using the ConvertToHz
 * and ConvertFromHz extensions. FrequencyUnitFactory maps a saved id or a symbol back to those
 * singletons, and FrequencyUnitConverter scales numbers, ranges and spectra by the factor 60.
 */
using System;

namespace BrivaVik.Units
{
	/// <summary>
	/// Represents <see href="http://en.wikipedia.org/wiki/Hertz">hertz</see> unit.
	/// </summary>
	public class Frequency:SIDerivedUnit
	{
		/// <summary>
		/// The unit the stored Value is expressed in; it is copied by the copy constructor and
		/// decides every conversion below.
		/// </summary>
		private readonly UnitBase _unitBase;

		public Frequency():this(FrequencyBase.Instance)
		{
		}

		public Frequency(double value):this(FrequencyBase.Instance,value)
		{
		}

		public Frequency(Frequency unit):base((SIDerivedUnit)unit)
		{
			_unitBase = unit._unitBase;
		}

		public Frequency(UnitBase unitBase)
		{
			_unitBase = unitBase;
		}

		public Frequency(UnitBase unitBase, double value):base(value)
		{
			_unitBase = unitBase;
		}
		
		protected override UnitBase UnitBase 
		{
			get { return _unitBase; }
		}
		
    	public static Frequency operator -(Frequency f)
        {
			return new Frequency(f.Base,-(f.Value));
        }

		/// <summary>
		/// Converts to hertz before inverting, so 120 rpm becomes 2 Hz and then a Time of 0.5; a
		/// zero frequency yields an infinite value because double division does not throw.
		/// </summary>
		public static Time operator ~(Frequency f)
        {
			return new Time(1 / f._unitBase.ConvertToHz(f.Value));
        }

        /// <summary>
        /// The result keeps f0's unit: f1 goes to hertz and then into that unit. So 1 Hz plus 60
        /// rpm gives 1 + 1 = 2 Hz, while 60 rpm plus 1 Hz gives 120 rpm.
        /// </summary>
        public static Frequency operator +(Frequency f0, Frequency f1)
        {
            return new Frequency(f0.Base,f0.Value + f0._unitBase.ConvertFromHz(f1._unitBase.ConvertToHz(f1.Value)));
        }

		public static Frequency operator -(Frequency f0, Frequency f1)
        {
			return new Frequency(f0.Base,f0.Value - f0._unitBase.ConvertFromHz(f1._unitBase.ConvertToHz(f1.Value)));
        }
        
        public static SIUnit operator /(Frequency f0, Frequency f1) 
        {
        	return new SIUnit(f0.Value / f1.Value);
        }
		
		public static explicit operator Frequency(double d)
		{
			return new Frequency(FrequencyBase.Instance,d);			
		}
		
		public static explicit operator Time(Frequency f)
		{
			return new Time(1 / f._unitBase.ConvertToHz(f.Value) );			
		}
		
		/// <summary>
		/// Returns the number in the instance's own unit with no conversion, so 120 rpm converts to
		/// 120.
		/// </summary>
		public static implicit operator double(Frequency f)
		{
			return f.Value;			
		}

		public Frequency Clone()
		{
			return (Frequency)clone();
		}
		
		protected override object clone()
		{
			return new Frequency(this);
		}
	}	
	
	public static class FrequencyExtensions
	{
		/// <summary>
		/// Relies on type checks, so only the three frequency descriptor types and their subclasses
		/// count.
		/// </summary>
		public static bool IsFrequency(this UnitBase unit)
		{
			if(unit is FrequencyBase)
				return true;
			else if (unit is FrequencyRpm)
				return true;
			else if (unit is FrequencyCpm)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Rpm and cpm values are divided by 60, so 120 rpm gives 2 Hz; any other descriptor
		/// throws, with its Symbol in the message.
		/// </summary>
		public static double ConvertToHz(this UnitBase unit, double value)
		{
			if(unit is FrequencyBase)
				return value;
			else if (unit is FrequencyRpm)
				return value / 60;
			else if (unit is FrequencyCpm)
				return value / 60;
			throw new Exception(string.Format(Resources.Previous_unit_0_was_not_a_frequency_unit,unit.Symbol));
		}
		
		/// <summary>
		/// Inverse of ConvertToHz: 2 Hz converted to rpm or cpm gives 120.
		/// </summary>
		public static double ConvertFromHz(this UnitBase destinationUnit,double value)
		{
			if(destinationUnit is FrequencyBase)
				return value;
			else if (destinationUnit is FrequencyRpm)
				return value * 60;
			else if (destinationUnit is FrequencyCpm)
				return value * 60;
			throw new Exception(string.Format(Resources.New_unit_0_was_not_a_frequency_unit,destinationUnit.Symbol));
		}
	}
	
	/// <summary>
	/// Called native frequency unit which is hertz.
	/// </summary>
	[Serializable]
	public class FrequencyBase:SIDerivedUnitBase
	{
	    /// <summary>
	    /// The private constructor and the static Instance field give one shared descriptor per
	    /// class, which the factory returns. An empty multiplier with Time as the divisor gives the
	    /// 1/s dimension.
	    /// </summary>
	    private FrequencyBase():base((char)UnitIds.IS_221, Resources.Frequency_Name, "1/s", "Hz")
	    {
			mulBaseUnit = new SIBaseUnitBase[]{};
			mulPrefUnit = mulBaseUnit;
			divBaseUnit = new SIBaseUnitBase[]{StaticUnits.Time};
			divPrefUnit = divBaseUnit;
        }
		        
		public static FrequencyBase Instance = new FrequencyBase();
		
        public override Unit Create()
        {
        	return new Frequency(this);
        }
        
        public override Unit Create(double value)
        {
            return new Frequency(this,value);
        }
	}
	
	/// <summary>
	/// Represents numbers of <see href="http://en.wikipedia.org/wiki/Rotation_per_minute">rotations per minute</see> unit.
	/// </summary>
	[Serializable]
	public class FrequencyRpm:SIDerivedUnitBase
	{
	    /// <summary>
	    /// Has the same 1/s dimension as hertz; only the id, name, text and symbol differ.
	    /// </summary>
	    private FrequencyRpm():base((char)UnitIds.IS_222, Resources.FrequencyRpm_Name, "1/min", "rpm")
	    {
			mulBaseUnit = new SIBaseUnitBase[]{};
			mulPrefUnit = mulBaseUnit;
			divBaseUnit = new SIBaseUnitBase[]{StaticUnits.Time};
			divPrefUnit = divBaseUnit;
        }
		        
		public static FrequencyRpm Instance = new FrequencyRpm();
		
        public override Unit Create()
        {
        	return new Frequency(this);
        }
        
        public override Unit Create(double value)
        {
            return new Frequency(this,value);
        }
	}
	
	/// <summary>
	/// Represents numbers of <see href="http://en.wikipedia.org/wiki/Cycles_per_minute">cycles per minute</see> unit.
	/// </summary>
	[Serializable]
	public class FrequencyCpm:SIDerivedUnitBase
	{
	    private FrequencyCpm():base((char)UnitIds.IS_020, Resources.FrequencyCpm_Name, "1/min", "cpm")
	    {
			mulBaseUnit = new SIBaseUnitBase[]{};
			mulPrefUnit = mulBaseUnit;
			divBaseUnit = new SIBaseUnitBase[]{StaticUnits.Time};
			divPrefUnit = divBaseUnit;
        }
		        
		public static FrequencyCpm Instance = new FrequencyCpm();
		
        public override Unit Create()
        {
        	return new Frequency(this);
        }
        
        public override Unit Create(double value)
        {
            return new Frequency(this,value);
        }
	}
	
	public static class FrequencyUnitConverter
	{
		/// <summary>
		/// Unlike ConvertFromHz, any descriptor other than rpm or cpm, even a non-frequency one,
		/// passes the value through unchanged instead of throwing.
		/// </summary>
		public static double HzToRpm(double value, UnitBase unitBase)
		{
			if(unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value * 60;
			
			return value;
		}

		public static double RpmToHz(double value, UnitBase unitBase)
		{
			if(unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value /60;
			
			return value;
		}
		
		public static Ranges.RangeD RpmToHz(Ranges.RangeD value, UnitBase unitBase)
		{
			if(unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value /60;
			
			return value;
		}

		/// <summary>
		/// Resolves the math service from the container and casts it to IMathsConstant, so a
		/// service without that interface throws InvalidCastException. spectrum.Data is scaled by
		/// 60, and only afterwards is Invalidate called.
		/// </summary>
		public static void HzToRpm(BrivaVik.Signals.SignalF spectrum)
		{
			((Velbebex.Interfaces.Performance.IMathsConstant)Velbebex.SimpleIoC.Current.Resolve<Velbebex.Interfaces.Performance.IMaths>()).MultiplyConstant(spectrum.Data,60f);
			spectrum.Invalidate();
		}
		
		public static void RpmToHz(BrivaVik.Signals.SignalF spectrum)
		{
			((Velbebex.Interfaces.Performance.IMathsConstant)Velbebex.SimpleIoC.Current.Resolve<Velbebex.Interfaces.Performance.IMaths>()).DivideByConstant(spectrum.Data,60f);
			spectrum.Invalidate();
		}
	}	

	public static class FrequencyUnitFactory
	{
		/// <summary>
		/// Unknown ids do not throw; they yield a new plain UnitBase.
		/// </summary>
		public static UnitBase Create(char saveId)
		{
			switch(saveId)
			{ 
				case (char)UnitIds.IS_221:
					return FrequencyBase.Instance;
                case (char)UnitIds.IS_222:
					return FrequencyRpm.Instance;
                case (char)UnitIds.IS_020:
					return FrequencyCpm.Instance;
				default:
					return new UnitBase();
			}
		}
		
		/// <summary>
		/// Matching is exact and case-sensitive, so "hz" or " Hz" falls to the default plain
		/// UnitBase.
		/// </summary>
		public static UnitBase Create(string symbol)
		{
			switch(symbol)
			{ 
				case "rpm":
					return FrequencyRpm.Instance;
				case "cpm":
					return FrequencyCpm.Instance;
				case "Hz":
					return FrequencyBase.Instance;
				default:
					return new UnitBase();
			}
		}
		
		public static UnitBase[] GetUnits()
		{
			// The order is fixed as Hz, rpm, cpm, and each entry is the shared singleton.
			return new UnitBase[]{FrequencyBase.Instance,FrequencyRpm.Instance,FrequencyCpm.Instance};
		}
	}
}
