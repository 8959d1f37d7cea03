using System;

namespace Velbebex.Automotive.OBD
{
    /// <summary>A value captured from the vehicle through a D-PDU (ISO 22900) connection.</summary>
    public class Iso22900MessageUpdateEventArgs : EventArgs
    {
        /// <summary>Which value the event carries.</summary>
        public enum DataType
        {
            EngineSpeed,
            RoadSpeed
        }

        public Iso22900MessageUpdateEventArgs(double value, DataType valueType)
        {
            Value = value;
            ValueType = valueType;
        }

        public double Value { get; }

        public DataType ValueType { get; }
    }
}
