/*
 * Holds the read-only input for one cylinder-balance analysis: the signal to analyze, its trigger
 * signal and trigger type, the cylinder count and an optional fire order.
 */
using BrivaVik.Signals;
using Velbebex.Automotive;

namespace CylinderBalance
{
    public readonly struct CylinderBalanceAnalyzeArgs
    {
        public readonly SignalS Signal;
        public readonly SignalS Trigger;
        public readonly TriggerTypes TriggerType;

        public readonly int CylinderCount;          // number of cylinders in the engine
        public readonly int[] FireOrder;            // actual fire order if available, null ortherwise

        public CylinderBalanceAnalyzeArgs(SignalS signal, SignalS trigger, TriggerTypes triggerType, int cylinderCount)
        {
            Signal = signal;
            Trigger = trigger;
            TriggerType = triggerType;
            CylinderCount = cylinderCount;
            // Every field of the struct must be assigned here, so FireOrder starts as null. The
            // five-argument overload chains to this constructor and then replaces it.
            FireOrder = null;
        }
        
        public CylinderBalanceAnalyzeArgs(SignalS signal, SignalS trigger, TriggerTypes triggerType, int cylinderCount, int[] fireOrder)
            : this(signal, trigger, triggerType, cylinderCount)
        {
            FireOrder = fireOrder;
        }
    }
}
