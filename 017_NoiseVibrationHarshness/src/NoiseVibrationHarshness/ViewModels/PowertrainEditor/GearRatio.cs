/*
 * Holds one gear's order and ratio and reports ratio changes to an optional callback, passing the
 * gear's order. Dispose removes the callback, after which later ratio changes notify nobody.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

[method: SetsRequiredMembers]
public class GearRatio(int order, double ratio, Action<int> ratioChangedCallback = null) : IDisposable
{
    [SetsRequiredMembers]
    public GearRatio() : this(0, 0) { }

    public required int Order { get; init; } = order;

    public required double Ratio
    {
        get => ratio;
        set
        {
            // Assigning an equal value does not call the callback.
            if (ratio != value)
            {
                ratio = value;

                if (RatioChangedCallback is null)
                {
                    return;
                }

                RatioChangedCallback(Order);
            }
        }
    }

    public Action<int> RatioChangedCallback
    {
        get => ratioChangedCallback;
        set => ratioChangedCallback = value;
    }

    private bool disposedValue;

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Dropping the callback releases the owner's handler and stops any further
                // notifications.
                RatioChangedCallback = null;
            }

            disposedValue = true;
        }
    }
}
