/*
 * Descriptor for current with symbol I; Create returns new Current values, empty or holding a
 * given value.
 */
using System;


namespace BrivaVik.Units
{

	[Serializable]
	internal sealed class CurrentBase : SIBaseUnitBase
	{

		public CurrentBase()
			:	base( 'I', "Ampere", "Amperes", "i" )
		{
		}
	
		
		public override Unit Create()
		{
			return new Current();
		}
	
		public override Unit Create(double a)
		{
			return new Current(a);
		}
	}
}
