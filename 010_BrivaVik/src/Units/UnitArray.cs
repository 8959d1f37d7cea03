/*
 * Holds many values of one unit as raw doubles beside a single UnitBase. Unit objects are created
 * only on access, and assignment checks the unit type. Text output uses the optional Format string
 * when it is set.
 */
using System;


namespace BrivaVik.Units
{
	public class UnitArray
	{
		protected UnitBase unitBase;

		protected double[] array;

		protected string format;

		protected UnitBase Base
		{
			get { return this.unitBase; }
		}

		public Unit this[int index]
		{
			get
			{
				// A new Unit is created on each read, so changing the returned object does not
				// alter the array.
				return this.unitBase.Create(this.array[index]);
			}

			set
			{
				// Only units whose base has the same runtime type are accepted, and only the value
				// is stored.
				if(value.Base.GetType() != this.unitBase.GetType())
				{
					throw new Exception("cannot assign unit " + value.Base.GetType());
				}

				this.array[index] = value.Value;
			}
		}

		public string Format
		{
			get { return this.format; }
			set { this.format = value; }
		}

		public UnitArray(UnitBase unit, int length)
		{
			this.unitBase = unit;
			this.array = new double[length];
		}

		public override string ToString()
		{
            if(this.array.Length == 0)
            {
                return "";
            }

			int i;
			// There are two extra slots: the last holds the closing brace, and slot Length stays
			// null, which Concat treats as empty. With the base ToString, values 1 and 2 and
			// symbol m give {1m; 2m}.
			string[] strArray = new string[this.array.Length + 2];

			if(format != null)
			{
				strArray[0] = "{" + this.unitBase.ToString(this.array[0], this.format);
				for(i=1; i<this.array.Length; i+=1)
				{
					strArray[i] = "; " + this.unitBase.ToString(this.array[i], this.format);
				}
			}
			else
			{
				strArray[0] = "{" + this.unitBase.ToString(this.array[0]);
				for(i=1; i<this.array.Length; i+=1)
				{
					strArray[i] = "; " + this.unitBase.ToString(this.array[i]);
				}
			}

			strArray[strArray.Length - 1] = "}";
			return string.Concat(strArray);
		}

		public string ToString(int index)
		{
			if(this.format == null)
			{
				return this.unitBase.ToString(this.array[index]);
			}

			return this.unitBase.ToString(this.array[index], this.format);
		}
	}
}
