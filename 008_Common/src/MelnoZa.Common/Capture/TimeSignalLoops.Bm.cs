/*
 * Buffers the signal for one channel. The first chunk added creates storage whose size comes from
 * _index and the sample spacing, and later chunks are appended. Save and Load write and read the
 * index followed by the signal, so a stored loop can be restored.
 */
using BrivaVik.Signals;

namespace MelnoZa.Common.Capture
{
    public partial class TimeSignalLoops
    {
        private class SignalLoop
        {
            private double _index;
            private BrivaVik.Signals.SignalS? _signal;

            public SignalLoop(double index)
            {
                _index = index;
            }

            public BrivaVik.Signals.SignalS? Signal => _signal;
            private void SetSignal(BrivaVik.Signals.SignalS? value) => _signal = value;
            public bool HasSignal() => Signal != null;

            public static SignalLoop Load(BinaryReader ba)
            {
                // Reads the fields in the order Save writes them: the index double first, then the
                // signal.
                SignalLoop result = new SignalLoop(ba.ReadDouble());
                result.SetSignal((BrivaVik.Signals.SignalS)BrivaVik.Signals.SignalS.LoadOne(ba));
                return result;
            }

            public void Add(Signal signalToAdd)
            {
                BrivaVik.Signals.SignalS signal = BrivaVik.Signals.SignalS.Convert(signalToAdd);

                if (Signal == null)
                {
                    // The sample count comes from the spacing, for example ScaleX 0.001 and _index
                    // 2 give n = 2000.
                    int n = (int)(1 / signal.ScaleX * _index);
                    SetSignal((BrivaVik.Signals.SignalS)signal.CloneEmpty(n));
                    Signal!.Start = 0;
                    Signal.Length = 0;
                    Signal.WriteC(signal.Data);
                }
                else
                {
                    Signal.WriteC(signal.Data);
                    Signal.UnwrapC();
                }
            }

            /// <summary>
            /// Saves the object to a given binary stream.
            /// </summary>
            /// <param name="bw">
            /// Binary stream to save the data into.
            /// </param>
            public void Save(BinaryWriter bw)
            {
                ArgumentNullException.ThrowIfNull(bw);

                bw.Write(_index);

                if (Signal != null)
                {
                    // The X range is taken before Length is widened to the whole data array, and
                    // the signal is then truncated to that range before it is saved.
                    Signal.UnwrapC();
                    var range = Signal.RangeX;
                    Signal.Length = Signal.Data.Length;
                    Signal.Truncate(range);
                    Signal.Invalidate();
                    Signal.Save(bw);
                }
                else
                {
                    // A null signal is still written so that Load finds a signal record after
                    // every index.
                    BrivaVik.Signals.Signal.Save(bw, (BrivaVik.Signals.Signal?)null);
                }
            }

            public void Reset() => SetSignal(null);
        }
    }
}
