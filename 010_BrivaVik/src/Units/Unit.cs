/*
 * Wraps a single double measurement whose unit comes from a virtual UnitBase property, so
 * subclasses change only that property and clone() to get their own type. The arithmetic operators
 * with doubles copy an operand through the virtual clone() and adjust Value, which leaves the
 * operands untouched and keeps the subclass type. Comparisons and == use Value alone, while Equals
 * also demands the same runtime type. Save and Load write and read a tagged record whose unit is
 * resolved through the save-id registry in UnitBase.
 */
using System;

using BrivaVik.Units;


namespace BrivaVik.Units
{
	public class Unit : IComparable<Unit>, IComparable
	{
		protected double _value;

		/// <summary>
		/// Clone dispatches to the virtual clone(), so a Velocity plus 2 stays a Velocity; only the
		/// copy's Value changes.
		/// </summary>
		public static Unit operator +(Unit u0, double value)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value + value;
			return unit;
		}

		public static Unit operator +(double value, Unit u0)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value + value;
			return unit;
		}

		public static Unit operator -(Unit u0, double value)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value - value;
			return unit;
		}

		public static Unit operator -(double value, Unit u0)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = value - unit.Value;
			return unit;
		}

		/// <summary>
		/// The copy is taken from the right-hand operand, so the result carries u0's runtime type;
		/// 7 minus 3 gives a copy of the second unit holding 4.
		/// </summary>
		public static Unit operator -(Unit value, Unit u0)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = value.Value - unit.Value;
			return unit;
		}

		public static Unit operator /(Unit u0, double value)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value / value;
			return unit;
		}

		public static Unit operator *(Unit u0, double value)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value * value;
			return unit;
		}

		public static Unit operator *(double value, Unit u0)
		{
			Unit unit = (Unit)u0.Clone();
			unit.Value = unit.Value * value;
			return unit;
		}

		public static bool operator <(Unit u0, double value)
		{
			return u0.Value < value;
		}

		public static bool operator <(double value, Unit u0)
		{
			return value < u0.Value;
		}

		public static bool operator >(Unit u0, double value)
		{
			return u0.Value > value;
		}

		public static bool operator >(double value, Unit u0)
		{
			return value > u0.Value;
		}

		/// <summary>
		/// The reference check comes first, so two nulls are equal. After that only the values
		/// decide, so units of different types with equal Value compare equal here although Equals
		/// would return false.
		/// </summary>
		public static bool operator ==(Unit u0, Unit u1)
		{
            if(Object.ReferenceEquals(u0, u1))
            {
                return true;
            }

            if(Object.ReferenceEquals(u0, null) || Object.ReferenceEquals(u1, null))
            {
                return false;
            }

			return u0.Value == u1.Value;
		}

		public static bool operator !=(Unit u0, Unit u1)
		{
			return u0 == u1 == false;
		}

		public static bool operator <(Unit u0, Unit u1)
		{
			return u0.Value < u1.Value;
		}

		public static bool operator >(Unit u0, Unit u1)
		{
			return u0.Value > u1.Value;
		}

		/// <summary>
		/// The result's unit comes from dividing the bases. The same base type yields the
		/// dimensionless StaticUnits.Unit, so Velocity 10 / Velocity 2 gives a plain unit of 5.
		/// </summary>
		public static Unit operator /(Unit u0, Unit u1)
		{
			return (u0.Base / u1.Base).Create(u0.Value / u1.Value);
		}

		public static explicit operator Double(Unit u)
		{
			return u.Value;
		}

		/// <summary>
		/// Reads the record written by Save: a 'W' tag, the unit's save id, then the double. On a
		/// bad tag or an unknown id the stream is rewound to where it started before throwing, so
		/// the caller can try another reader from the same position.
		/// </summary>
		public static Unit Load(System.IO.BinaryReader br)
		{
			long startPos = br.BaseStream.Position;

			char id = br.ReadChar();

			if(id != 'W')
			{
				br.BaseStream.Position = startPos;
				throw new Exception("stream exception! id=[" + id + "]");
			}

			char unit = br.ReadChar();
			double value = br.ReadDouble();

			if(UnitBase.UnitsBySaveId.ContainsKey(unit) == false)
			{
				br.BaseStream.Position = startPos;
				throw new Exception("encountered unkown unit identifier " + unit);
			}

			return UnitBase.UnitsBySaveId[unit].Create(value);
		}

        /// <summary>
        /// Subclasses override this to name their unit; ToString, Save and Base all go through it.
        /// </summary>
        protected virtual UnitBase UnitBase
        {
            get { return StaticUnits.Unit; }
        }

        public Unit()
		{
		}

		public Unit(Unit u)
		{
			this._value = u._value;
		}

		public Unit(double value)
		{
			this._value = value;
		}

		public UnitBase Base
		{
			get { return this.UnitBase; }
		}

		public double Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		public Unit Clone()
		{
			return (Unit)clone();
		}

		public override string ToString()
		{
			return UnitBase.ToString(this._value);
		}

		public virtual string ToString(int significantDigits)
		{
			return UnitBase.ToString(this._value, significantDigits);
		}

		public virtual string ToString(string format)
		{
			return UnitBase.ToString(this._value, format);
		}

		public override bool Equals(object obj)
		{
			// Unlike ==, this also requires the same runtime type; the hash uses only the value,
			// which stays consistent with that.
			return obj != null && GetType() == obj.GetType() && this._value.Equals(((Unit)obj)._value);
		}

		public override int GetHashCode()
		{
			return this._value.GetHashCode();
		}

		/// <summary>
		/// Accepts either another Unit or a boxed double; anything else throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj is Unit)
			{
				return this.CompareTo((Unit)obj);
			}
			else if(obj is double)
			{
				return this.Value.CompareTo((double)obj);
			}

			throw new ArgumentException("Object must be of type Unit.", "object");
		}

		public int CompareTo(Unit other)
		{
			return this.Value.CompareTo(other.Value);
		}

		public virtual void Save(System.IO.BinaryWriter bw)
		{
			bw.Write((char)'W');
			bw.Write(UnitBase.SaveID);
			bw.Write((double)_value);
		}

		/// <summary>
		/// Subclasses override this so that Clone and every arithmetic operator return their own
		/// type.
		/// </summary>
		protected virtual object clone()
		{
			return new Unit(this);
		}
	}
}
