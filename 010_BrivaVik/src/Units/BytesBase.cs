/*
 * Storage unit base with symbol "bytes" and the name "byte" for both singular and plural. It
 * creates Bytes instances.
 */
using System;
using BrivaVik.Units;

namespace BrivaVik.Units
{
	[Serializable]
	sealed class BytesBase : BinaryUnitBase
	{
		public BytesBase ()
			: base ('O', "Storage", "bytes", "byte", "byte")
		{
		}
		
		public override Unit Create ()
		{
			return new Bytes ();
		}
		
		public override Unit Create (Double a)
		{
			return new Bytes (a);
		}
	}
}
