/*
 * Event data holding one property name, fixed when constructed and readable through a getter.
 */
using System;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class PowertrainChangedEventArgs : EventArgs
    {
        private readonly string propertyName;
        public PowertrainChangedEventArgs(string propertyName)
        {
            // Stored without checks, so null or empty names pass through unchanged.
            this.propertyName = propertyName;
        }
        public string PropertyName { get => propertyName; }
    }
}
