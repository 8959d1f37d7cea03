/*
 * Holds an integer frequency together with its unit. Two values are equal when their unit symbols
 * match and both give the same RpmToHz result. GetHashCode combines the Units object and the
 * Frequency.
 */
using BrivaVik.Units;
using System;


namespace NoiseVibrationHarshness.Settings
{
    public class FrequencyValue : IEquatable<FrequencyValue>
    {
        private UnitBase m_frequencyUnits;
        private int m_frequency;

        public FrequencyValue(int frequency, UnitBase frequencyUnits)
        {
            m_frequencyUnits = frequencyUnits;
            m_frequency = frequency;
        }

        public UnitBase Units
        {
            get => m_frequencyUnits;
            set => m_frequencyUnits = value;
        }

        public int Frequency
        {
            get => m_frequency;
            set => m_frequency = value;
        }

        /// <summary>
        /// The copy shares the same Units reference, and only the int is copied.
        /// </summary>
        public FrequencyValue DeepClone() => new FrequencyValue(Frequency, Units);

        public override int GetHashCode() => HashCode.Combine(Units, Frequency);

        public bool Equals(FrequencyValue other)
        {
            // Units must be non-null on both objects, because Symbol is read from each of them.
            return other != null &&
                   other.Units.Symbol == Units.Symbol &&
                   FrequencyUnitConverter.RpmToHz(Frequency, Units) == FrequencyUnitConverter.RpmToHz(other.Frequency, other.Units);
        }
 
        public override bool Equals(object obj)
        {
            // The class does not overload ==, so this is a reference check.
            if (this == obj)
            {
                return true;
            }

            return Equals(obj as FrequencyValue);
        }
    }
}
