using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using CylinderBalance.Properties;
using System;
using System.IO;

namespace CylinderBalance
{
    /// <summary>
    /// Holds results for a specific cylinder
    /// </summary>
    public struct Cylinder
    {
        /// <summary>
        /// This Cylinder's result
        /// </summary>
        /// <returns></returns>
        public override readonly string ToString()
        {
            return string.Format(Resources.ResourceText46(),
                StaticUnits.Percentage.ToString(Average, StringResources.LookupString(25876)),
                Variation,
                StaticUnits.Percentage.ToString(MisfireFactor, StringResources.LookupString(25876))
            );
        }

        /// <summary>
        /// The average value
        /// </summary>
        public float Average;
        /// <summary>
        /// The variation
        /// </summary>
        public RangeF Variation;
        /// <summary>
        /// The cycles with exceeded limits
        /// </summary>
        public Double[] Events;
        /// <summary>
        /// The Cycle corrected signal
        /// </summary>
        public SignalF Signal;
        /// <summary>
        /// The number of cycles with problems
        /// </summary>
        public int MisfireCount;
        /// <summary>
        /// The percentage of cycles with problems
        /// </summary>
        public float MisfireFactor;
        #region  IO
        /// <summary>
        /// Reads fields in exactly the order Serialize writes them, so a change to either method
        /// must be mirrored in the other or existing streams will misread.
        /// </summary>
        internal static Cylinder Deserialize(BinaryReader i)
        {
            var T = new Cylinder();
            T.Average = i.ReadSingle();
            float l = i.ReadSingle();
            float h = i.ReadSingle();
            T.Variation = new RangeF(l, h);
            // Length prefix for Events; a negative count makes the array allocation throw.
            int count = i.ReadInt32();
            T.Events = new double[count];
            for (var j = 0; j < count; j++)
            {
                T.Events[j] = i.ReadDouble();
            }
            T.Signal = new SignalF();
            T.Signal.Load(i);
            // Read from wherever Signal.Load leaves the stream position.
            T.MisfireCount = i.ReadInt32();
            T.MisfireFactor = i.ReadSingle();
            return T;
        }
        /// <summary>
        /// Events must be non-null. Layout: Average, Variation low then high, event count, each
        /// event as a double, Signal, MisfireCount, MisfireFactor.
        /// </summary>
        internal void Serialize(BinaryWriter o)
        {
            o.Write(Average);
            o.Write(Variation.Low);
            o.Write(Variation.High);
            o.Write(Events.Length);
            var ev = Events;
            for (var j = 0; j < ev.Length; j++)
            {
                double v = ev[j];
                o.Write(v);
            }
            Signal.Save(o);
            o.Write(MisfireCount);
            o.Write(MisfireFactor);
        }
        #endregion
    }
}
