/*
 * Two independent trackers each add an amount on every Update call and, once enough
 * Environment.TickCount time has passed, turn the total into a rate over the elapsed time;
 * ToString joins both latest rates into one text.
 */
using System;

/// <summary>
/// Formats the current values of two sample rate trackers.
/// </summary>
internal sealed class SignalSummaryFormatter
{
    private readonly SampleTracker primaryTracker = new SampleTracker();
    private readonly SampleTracker secondaryTracker = new SampleTracker();

    public void ResetPrimary()
    {
        primaryTracker.Update();
    }

    public void ResetSecondary()
    {
        secondaryTracker.Update();
    }

    public override string ToString()
    {
        return primaryTracker.GetCurrentValue().ToString(StringLookup.itb(26440))
            + StringLookup.itb(26375)
            + secondaryTracker.GetCurrentValue().ToString(StringLookup.itb(26440))
            + StringLookup.itb(26370);
    }

    private class SampleTracker
    {
        private int lastTickCount;
        private float accumulated;
        private float currentValue;

        public float GetCurrentValue()
        {
            return currentValue;
        }

        private void SetCurrentValue(float value)
        {
            currentValue = value;
        }

        public void Update()
        {
            int tickCount = Environment.TickCount;
            // Integer subtraction keeps this difference correct across TickCount wrap-around in an
            // unchecked context; on the first call lastTickCount is zero.
            int elapsed = tickCount - lastTickCount;

            accumulated += ConstantProvider.itj(0);

            // Short intervals only accumulate, so the stored value changes at most once per
            // threshold period and elapsed is never tiny when dividing.
            if (elapsed < ConstantProvider.ith(48))
                return;

            float value = accumulated * ConstantProvider.itj(1) / elapsed;
            SetCurrentValue(value);
            accumulated = ConstantProvider.itj(2);
            lastTickCount = tickCount;
        }
    }
}
