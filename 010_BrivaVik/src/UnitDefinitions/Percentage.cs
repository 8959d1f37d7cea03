/*
 * Percentage values are held as fractions of one: Parse divides the written number by 100, and
 * ToString multiplies by 100 before adding the symbol.
 */
namespace BrivaVik.Units
{
  [System.Serializable]
  public class PercentageBase : UnitBase
  {
    public PercentageBase ():base('▶',"Ƥ","%","Percentage")
    {
    }

    public override Unit Create (double value)
    {
      return new Percentage(value);	
    }
    
    public override Unit Parse (string str)
		{
			str = str.Trim();
			if(str.EndsWith(Symbol)) 
			{
				// A bare symbol with no number stands for 100%, a value of 1.0.
				if(str == Symbol) return new Percentage(1.0);
				return new Percentage(double.Parse(str.Substring(0,str.Length-Symbol.Length)) / 100.0);
			}
      else if(str.EndsWith(Name)) 
			{
        if(str == Name) return new Percentage(1.0);
        return new Percentage(double.Parse(str.Substring(0,str.Length-Name.Length)) / 100.0);
			}
			// Text with no suffix is still read as percent, so "25" gives 0.25; anything else
			// throws.
			if(double.TryParse(str, out double v)) return new Percentage(v / 100.0);
			throw new System.ArgumentException("Unit could not parse:"+str);
		}
		
		public override string ToString(double value)
		{
      // For example, 0.125 prints as 12.50%.
      return ((double)(value * 100.0)).ToString("#0.00")+Symbol;
		}
    public override string ToString(double value,string format)
		{
      return ((double)(value * 100.0)).ToString(format)+Symbol;
		}
	}
}
