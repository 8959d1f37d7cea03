/*
 * Describes a unit of measurement (save id, quantity, symbol and names) and keeps a static
 * registry that maps each save id to the first instance constructed with it. The registry lets
 * Load, for both units and bases, turn a stored character back into a shared UnitBase instance.
 * Parse matches a text suffix against this unit and then against StaticUnits.Units, and creates
 * values through the virtual Create, which subclasses override to return their own Unit type. Unit
 * division delegates here, and the virtual Multiply and Divide fall back to the dimensionless
 * StaticUnits.Unit.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BrivaVik.Units
{
    /// <summary>
    /// Represents a unit of measurement.
    /// </summary>
    [Serializable]
    public class UnitBase : ISerializable, ICloneable
    {
        /// <summary>
        /// Filled by every constructor. An id already present keeps its first owner, so a later
        /// instance with a duplicate id is never returned by Load.
        /// </summary>
        internal static Dictionary<char, UnitBase> UnitsBySaveId = new Dictionary<char, UnitBase>();

        public readonly char SaveID;
        public readonly string Quantity;
        public readonly string Symbol;
        public readonly string Name;
        public readonly string NameSingular;

        public static UnitBase operator *(UnitBase u0, UnitBase u1)
        {
            return u0.Multiply(u1);
        }

        public static UnitBase operator /(UnitBase u0, UnitBase u1)
        {
            // Two bases of the same runtime type cancel to the dimensionless unit before Divide is
            // consulted.
            if(u0.GetType() == u1.GetType())
            {
                return StaticUnits.Unit;
            }

            return u0.Divide(u1);
        }

        /// <summary>
        /// Reads the 'R' tag and save id written by Save and returns the registered instance, not a
        /// copy. Both characters are read before the tag is checked; on failure the position is
        /// rewound and an exception is thrown.
        /// </summary>
        public static UnitBase Load(BinaryReader br)
        {
            long startPos = br.BaseStream.Position;

            char id = br.ReadChar();
            char saveId = br.ReadChar();

            if(id != 'R')
            {
                br.BaseStream.Position = startPos;

                throw new Exception("stream exception! id=[" + id + "]");
            }

            if(!UnitsBySaveId.ContainsKey(saveId))
            {
                br.BaseStream.Position = startPos;

                throw new Exception(String.Format("UnitBase id {0} was not in dictionary", saveId));
            }

            return UnitsBySaveId[saveId];
        }

        public UnitBase() : this("")
        {
        }

        /// <summary>
        /// Uses a fixed save id and also uses the symbol as the quantity. Every instance built this
        /// way, or through the parameterless constructor, shares that id, so only the first one is
        /// registered.
        /// </summary>
        public UnitBase(string symbol) : this((char)29, symbol, symbol, "")
        {
        }

        public UnitBase(char saveId, string quantity, string symbol, string name) : this(saveId, quantity, symbol, null, name)
        {
        }

        public UnitBase(char saveId, string quantity, string symbol, string nameSingular, string name)
        {
            this.SaveID = saveId;
		    this.Quantity = quantity;
            this.Symbol = symbol;
            this.Name = name;
            this.NameSingular = nameSingular;

            if(!UnitsBySaveId.ContainsKey(SaveID))
            {
                UnitsBySaveId.Add(SaveID, this);
            }
        }

        public virtual Unit Create()
        {
            return new Unit();
        }

        public virtual Unit Create(double value)
        {
            return new Unit(value);
        }

		/// <summary>
		/// Any exception from Parse, including its ArgumentException, becomes a false result with a
		/// null unit.
		/// </summary>
		public virtual bool TryParse(string str, out Unit unit)
		{
			try
			{
				unit = Parse(str);
				return true;
			}
			catch(Exception)
			{
				unit = null;
				return false;
			}
		}

		/// <summary>
		/// Finds the unit suffix with EndsWith, trying Symbol, then Name, then NameSingular, first
		/// on this unit and then on each entry of StaticUnits.Units in order; the first match wins.
		/// The matched text is cut off and the rest is parsed as a double in the current culture,
		/// and if that fails the remainder goes to StaticUnits.SIUnit.TryParse. For example, with
		/// Symbol m, "5 km" matches m and leaves "5 k"; double.TryParse rejects that, so SIUnit
		/// receives "5 k".
		/// </summary>
		public virtual Unit Parse(string str)
		{
            UnitBase unitBase = null;
            string appUnit = string.Empty;
            UnitBase preferred = this;

            str = str.Trim();

            // A unit with a null Symbol is never matched, not even by its names.
            if(preferred.Symbol != null)
            {
                if(str.EndsWith(preferred.Symbol))
                {
                    appUnit = preferred.Symbol;
                }
                else if(preferred.Name != null && str.EndsWith(preferred.Name))
                {
                    appUnit = preferred.Name;
                }
                else if(preferred.NameSingular != null && str.EndsWith(preferred.NameSingular))
                {
                    appUnit = preferred.NameSingular;
                }

                if(!String.IsNullOrEmpty(appUnit))
                {
                    unitBase = preferred;
                }
            }

            if(unitBase == null)
            {
                UnitBase ub;
                for(int i=0; i<StaticUnits.Units.Length; i+=1)
                {
                    ub = StaticUnits.Units[i];

                    if(ub.Symbol != null)
                    {
                        if(str.EndsWith(ub.Symbol))
                        {
                            appUnit = ub.Symbol;
                        }
                        else if(ub.Name != null && str.EndsWith(ub.Name))
                        {
                            appUnit = ub.Name;
                        }
                        else if(ub.NameSingular != null && str.EndsWith(ub.NameSingular))
                        {
                            appUnit = ub.NameSingular;
                        }

                        if(!String.IsNullOrEmpty(appUnit))
                        {
                            unitBase = ub;
                            break;
                        }
                    }
                }
            }

            // When nothing matched, appUnit is empty and the whole string is kept.
            str = str.Substring(0, str.Length - appUnit.Length);

            double value;
            if(double.TryParse(str, out value))
            {
                if(unitBase != null)
                {
                    return unitBase.Create(value);
                }

                // If no suffix was found, the value gets this unit's own type.
                return Create(value);
            }

            Unit unit;
            if(StaticUnits.SIUnit.TryParse(str, out unit))
            {
                if(unitBase != null)
                {
        		    return unitBase.Create(unit.Value);
                }
                else
                {
                    return unit;
                }
            }

			throw new ArgumentException("Invalid Unit \"" + str + "\" is not a valid unit");
		}

		public void Save(BinaryWriter bw)
		{
			bw.Write((char)'R');
			bw.Write(SaveID);
		}

		public override string ToString()
		{
			if(this.Quantity == null)
			{
				return GetType().Name;
			}

			return this.Quantity;
		}

        /// <summary>
        /// Walks up the base-type chain until object, appending at each level whatever fields
        /// GetFields returns for these flags.
        /// </summary>
        private static void MemberBase(Type type, ref List<FieldInfo> fields)
        {
            FieldInfo[] f = type.GetFields(BindingFlags.NonPublic
                                         | BindingFlags.FlattenHierarchy);

            fields.AddRange(f);

            if(type.BaseType != typeof(object))
            {
                MemberBase(type.BaseType, ref fields);
            }
        }

        private static bool IsValueType(Type type)
        {
            if(type == typeof(string) || type.IsValueType)
            {
                return true;
            }

            return false;
        }

        private static bool IsMemberDeep(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();

            MemberBase(type, ref fields);

            foreach(FieldInfo field in fields)
            {
                if(IsValueType(field.FieldType) == false)
                {
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// A shallow MemberwiseClone is used only when every collected field is a string or a value
		/// type; otherwise this throws NotImplementedException.
		/// </summary>
		public virtual object Clone()
		{
		    if(IsMemberDeep(GetType()))
            {
        		return this.MemberwiseClone();
		    }
            else
            {
                throw new NotImplementedException();
            }
		}

		/// <summary>
		/// The symbol is appended with no space, so 3 with symbol m gives 3m.
		/// </summary>
		public virtual string ToString(double value)
		{
			return value.ToString() + this.Symbol;
		}

		public virtual string ToString(double value, int significantDigits)
		{
            if(significantDigits < 0)
            {
                throw new ArgumentOutOfRangeException("argument could not be lest zero", "significant digits");
            }

			throw new NotImplementedException();
		}

		public virtual string ToString(double value, string format)
		{
			return value.ToString(format) + this.Symbol;
		}

		protected virtual UnitBase Multiply(UnitBase ub)
		{
			return StaticUnits.Unit;
		}

		protected virtual UnitBase Divide(UnitBase ub)
		{
			return StaticUnits.Unit;
		}

		/// <summary>
		/// Only the save id is serialized, under the key symbol.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("symbol", this.SaveID);
		}
    }
}
