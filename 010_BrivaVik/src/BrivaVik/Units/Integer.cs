/*
 * Wraps a plain number as a Unit that prints and parses with the Integer symbol or name.
 * IntegerBase does the text work: Parse accepts a number followed by the symbol or name, the bare
 * symbol or name, or a bare number, and ToString prints only whole values.
 */
using System;

namespace BrivaVik.Units
{
	public class Integer : Unit
	{
		public static explicit operator Integer(double d)
		{
			return new Integer(d);
		}
		
		protected override UnitBase UnitBase { get { return StaticUnits.Integer ; } }
		
		
		public Integer()
		{
		}

		public Integer(double value):base(value)
		{
		}
		
		public Integer(Integer unit) : base(unit)
		{}
		
		public Integer Clone()
		{
			return new Integer(this);
		}
		
		public override string ToString()
		{
			return UnitBase.ToString(_value);
		}
		
		protected override object clone()
		{
			return Clone();
		}
	}
	
	[Serializable]
	public class IntegerBase:UnitBase
	{
		public IntegerBase():base((char)(UnitIds.IM_102), Resources.Integer_Name,"",  Resources.Integer_Symbol)
		{
			
		}
		
		public override Unit Create(double value)
		{
			return new Integer(value);
		}

        /// <summary>
        /// The symbol is tried before the name, and a bare symbol or name means 1. Text left after
        /// stripping goes to double.Parse, which follows the current culture and throws on bad
        /// input. Any other text that cannot be parsed throws ArgumentException.
        /// </summary>
        public override Unit Parse(string str)
        {
        	str = str.Trim();
            if (str.EndsWith(Symbol))
           	{                
            	if(str == Symbol)
            		return new Integer(1);

           		str = str.Substring(0,str.Length - Symbol.Length);
            	return new Integer(double.Parse(str));
            }
            else if (str.EndsWith(Name))
            {                
            	if(str == Name)
            		return new Integer(1);

            	str = str.Substring(0,str.Length - Name.Length);
            	return new Integer(double.Parse(str));
            }
            else if(double.TryParse(str, out double value))
            {
            	return new Integer(value);
            }
            
            throw new ArgumentException(Resources.String_could_not_be_converted);
		}

        public override string ToString(double value)
        {
            // A fractional value such as 2.5 yields an empty string, as does NaN, while 42 prints
            // as 42 followed by the symbol.
            if(Math.Round(value) == value)
                return value.ToString("############0.###") + Symbol;
            return "";
        }
		
        public override string ToString(double value, string format)
        {
            return value.ToString(format)+Symbol;
        }
		
	}	
}
