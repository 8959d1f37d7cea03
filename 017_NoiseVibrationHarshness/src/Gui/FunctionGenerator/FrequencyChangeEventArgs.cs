/*
 * Holds the event data for a function generator frequency change: the new frequency value and a
 * flag saying whether that frequency is out of range.
 */
using System;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    public class FrequencyChangeEventArgs : EventArgs
    {
        private float newFrequency;
        private bool frequencyIsOutOfRange;

        /// <summary>
        /// Both values are set only here, since the setters are private, so the object is read-only
        /// once built.
        /// </summary>
        public FrequencyChangeEventArgs(float newFrequency, bool frequencyIsOutOfRange)
        {
            this.newFrequency = newFrequency;
            this.frequencyIsOutOfRange = frequencyIsOutOfRange;
        }

        public float NewFrequency
        {
            get { return newFrequency; }
            private set { newFrequency = value; }
        }

        public bool FrequencyIsOutOfRange
        {
            get { return frequencyIsOutOfRange; }
            private set { frequencyIsOutOfRange = value; }
        }
    }
}
