/*
 * Holds the offset, scale and unit of one signal axis and supports copying and custom
 * ISerializable serialization. The three values are saved under the keys offset, scale and unit
 * and read back by the protected constructor.
 */
using System;
using System.Runtime.Serialization;

using BrivaVik.Units;

namespace BrivaVik.Signals
{
    /// <summary>
    /// SignalAxis describes a single axis of a signal: its offset, scale and unit.
    /// </summary>
    [Serializable]
    public class SignalAxis : ISerializable
    {
        public SignalAxis()
        {
            this.offset = 0;
            this.scale = 1;
            this.unit = StaticUnits.SIUnit;
        }

        public SignalAxis(double offset, double scale, UnitBase unit)
        {
            this.offset = offset;
            this.scale = scale;
            this.unit = unit;
        }

        /// <summary>
        /// Copies the fields one by one; the unit is assigned as is, not cloned, and a null sa
        /// throws NullReferenceException.
        /// </summary>
        public SignalAxis(SignalAxis sa)
        {
            this.offset = sa.offset;
            this.unit = sa.unit;
            this.scale = sa.scale;
        }

        protected double offset, scale;
        protected UnitBase unit;

        public double Offset
        {
            get { return this.offset; }
            set { this.offset = value;}
        }

        public double Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        public UnitBase Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// Uses the copy constructor, so the returned axis has its own offset and scale but the
        /// same unit value as this one.
        /// </summary>
        public SignalAxis Clone()
        {
            SignalAxis newObject = new SignalAxis(this);
            return newObject;
        }

        /// <summary>
        /// The formatter calls this constructor to deserialize; a missing key makes the Get calls
        /// throw SerializationException.
        /// </summary>
        protected SignalAxis(SerializationInfo info, StreamingContext context)
        {
            this.offset = info.GetDouble("offset");
            this.unit = (UnitBase)info.GetValue("unit", typeof(UnitBase));
            this.scale = info.GetDouble("scale");
        }

        /// <summary>
        /// Being an explicit implementation, this is only reachable through an ISerializable
        /// reference.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("offset", this.offset);
            info.AddValue("scale", this.scale);
            info.AddValue("unit", this.unit);
        }


    }
}
