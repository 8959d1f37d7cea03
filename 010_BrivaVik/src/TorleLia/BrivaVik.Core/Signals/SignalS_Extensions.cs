using System;
using BrivaVik.Signals;
using System.Runtime;

namespace TorleLia.BrivaVik.Core.Signals;

/// <summary>
/// Extension methods for the <see cref="SignalS"/> object taken from the
/// BrivaVik Core project.
/// </summary>
public static class SignalSExtensionMethods
{
    /// <summary>
    /// Clones the <see cref="SignalS"/> object. If the <see cref="OutOfMemoryException"/>
    /// is thrown, re-clones the <see cref="SignalS"/> object after collecting unused
    /// garbage from the memory.
    /// </summary>
    /// <param name="signalS">The object that is to be cloned.</param>
    /// <returns>The cloned object.</returns>
    public static SignalS CloneWithGarbageCollection(this SignalS signalS)
    {
        SignalS result;
        try
        {
            result=signalS.Clone();
        }
        catch(OutOfMemoryException)
        {
            // The large object heap is compacted once on the next collection, which can free a
            // contiguous block big enough for the retry. A second OutOfMemoryException propagates
            // to the caller.
            GCSettings.LargeObjectHeapCompactionMode=GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            result=signalS.Clone();
        }
        return result;
    }
}
