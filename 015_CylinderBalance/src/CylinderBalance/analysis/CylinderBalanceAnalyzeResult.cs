using System;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Automotive;

namespace CylinderBalance
{
    /// <summary>
    /// Mutable holder filled in step by step by the analysis. Every member keeps its default until
    /// assigned: null for arrays, signals and strings, zero for counts and rpm.
    /// </summary>
    public class CylinderBalanceAnalyzeResult
    {
        // Exception that occured during the analysis being run, if any
        private Exception m_exception;

        private SignalS m_signal;       // original signal that was analyzed
        private SignalS m_trigger;      // original trigger signal
        private TriggerTypes m_triggerType;  // user's selection of trigger signal type
        private double[] m_triggerEvents;  // trigger signal times

        private int m_cylinderCount;    // original cylinder count
        private SignalF m_filteredSignal;   // adjusted signal with RC filter removal and offset
        private Signal m_rawEngineSpeed;    // original engine speed signal
        private SignalF m_engineSpeed;      // engine speed in rpm
        private SignalF m_spectrum;         // spectrum of the signal

        private Voltage m_rippleAmplitude;
        private Voltage m_noiseFloor;
        private Percentage m_noiseFactor;
        private double[] m_rippleTimes;

        private double m_rpm;                       // average rpm
        private int m_cycleCount;                   // number of times the signal count ref time
        private double[] m_times;                   // cycle reference times
        private double[] m_virtualTriggers;
        private int m_totalMisfireCount;            // total count of misfires in all cylinders
        private int m_cylinderMaxMisfireIndex;      // referenced cylinder with the biggest misfire count

        private Cylinder[] m_cylinder;              // cylinders
        private float m_variationMaxValue;          // maximum value of variation coefficient

        private SignalF m_coeffSignal;              // variation coefficient signal

        private string m_warning;                   // warning message

        public CylinderBalanceAnalyzeResult()
        {
        }

        /// <summary>
        /// Failure result. Only Exception is set and all other members stay at their defaults, so
        /// check Exception before reading anything else.
        /// </summary>
        public CylinderBalanceAnalyzeResult(Exception e)
            : this()
        {
            Exception = e;
        }

        // Exception that occured during the analysis being run, if any
        public Exception Exception
        {
            set { m_exception = value; }
            get { return m_exception; }
        }

        public SignalS Signal
        {
            set { m_signal = value; }
            get { return m_signal; }
        }

        public SignalS Trigger
        {
            set { m_trigger = value; }
            get { return m_trigger; }
        }

        /// <summary>
        /// Left at the enum's zero value if never assigned.
        /// </summary>
        public TriggerTypes TriggerType
        {
            set { m_triggerType = value; }
            get { return m_triggerType; }
        }

        /// <summary>
        /// Array getters return the stored array itself, not a copy, so a caller who changes an
        /// element changes it for every other reader.
        /// </summary>
        public double[] TriggerEvents
        {
            set { m_triggerEvents = value; }
            get { return m_triggerEvents; }
        }

        public int CylinderCount
        {
            set { m_cylinderCount = value; }
            get { return m_cylinderCount; }
        }

        public SignalF FilteredSignal
        {
            set { m_filteredSignal = value; }
            get { return m_filteredSignal; }
        }

        public Signal RawEngineSpeed
        {
            set { m_rawEngineSpeed = value; }
            get { return m_rawEngineSpeed; }
        }

        public SignalF EngineSpeed
        {
            set { m_engineSpeed = value; }
            get { return m_engineSpeed; }
        }

        public SignalF Spectrum
        {
            set { m_spectrum = value; }
            get { return m_spectrum; }
        }

        public Voltage RippleAmplitude
        {
            set { m_rippleAmplitude = value; }
            get { return m_rippleAmplitude; }
        }

        public Voltage NoiseFloor
        {
            set { m_noiseFloor = value; }
            get { return m_noiseFloor; }
        }

        public Percentage NoiseFactor
        {
            set { m_noiseFactor = value; }
            get { return m_noiseFactor; }
        }

        public double[] RippleTimes
        {
            set { m_rippleTimes = value; }
            get { return m_rippleTimes; }
        }

        // engine speed
        public double Rpm
        {
            set { m_rpm = value; }
            get { return m_rpm; }
        }

        // number of cycles
        public int CycleCount
        {
            set { m_cycleCount = value; }
            get { return m_cycleCount; }
        }

        // cycle reference times (time at which signal is above a threshold, timing chart shows 
        // reference time corresponding to firing cylinders, i.e. cylinder 1clears to begin the 
        // measurement period)
        public double[] Times
        {
            set { m_times = value; }
            get { return m_times; }
        }

        // virtual trigger cyle times -calculated when converting crank angle signal to time signal
        public double[] VirtualTriggers
        {
            set { m_virtualTriggers = value; }
            get { return m_virtualTriggers; }
        }

        // total number of misfires in all cylinders
        public int TotalMisfireCount
        {
            set { m_totalMisfireCount = value; }
            get { return m_totalMisfireCount; }
        }

        // for reporting purposes only, cylinder missing the most times, i.e. this is a bit 
        // bogus, but it helps users when they have a missing cylinder and they are trying to 
        // figure out which one it is
        public int CylinderMaxMisfireIndex
        {
            set { m_cylinderMaxMisfireIndex = value; }
            get { return m_cylinderMaxMisfireIndex; }
        }

        /// <summary>
        /// The property has the same name as its element type. C# works out from context whether
        /// the property or the type is meant.
        /// </summary>
        public Cylinder[] Cylinder
        {
            set { m_cylinder = value; }
            get { return m_cylinder; }
        }

        public float VariationMaxValue
        {
            set { m_variationMaxValue = value; }
            get { return m_variationMaxValue; }
        }

        public SignalF CoeffSignal
        {
            set { m_coeffSignal = value; }
            get { return m_coeffSignal; }
        }

        /// <summary>
        /// Null until set, so a null value means no warning was recorded.
        /// </summary>
        public string Warning
        {
            set { m_warning = value; }
            get { return m_warning; }
        }
    }
}
