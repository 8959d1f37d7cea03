/*
 * Holds one lock-guarded signal that collects every written chunk. The first write creates storage
 * sized by the constructor's size, and later writes are appended. Readers get a copy, so they
 * never share the buffer that is being written to.
 */
using BrivaVik.Signals;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// Generic type describing the streamed data.
    /// </summary>
    /// <typeparam name="T">
    /// Type of signal containing all the captured data.
    /// </typeparam>
    public class StreamedDataBuffer<T> where T : Signal1
    {
        /// <summary>
        /// Write, Reset and GetLatestData all take this lock, so none of them can run at the same
        /// time as another.
        /// </summary>
        private readonly Lock _lock;
        
        private int _length;
        private T? _data;

        public StreamedDataBuffer(int size)
        {
            _length = size;
            _lock = new Lock();
        }

        public void Write(T signal)
        {
            using (_lock.EnterScope())
            {
                if (_data == null)
                {
                    _data = (T)signal.CloneEmpty(_length);
                    _data.Start = 0;
                    _data.Length = 0;
                    _data.WriteC(signal.Data);
                }
                else
                {
                    _data.WriteC(signal.Data);
                    _data.UnwrapC();
                }
            }
        }

        public void Reset()
        {
            using (_lock.EnterScope())
            {
                _data = null;
            }
        }

        public T GetLatestData()
        {
            using (_lock.EnterScope())
            {
                if (_data != null)
                {
                    // Length is copied after Clone so that the copy reports the same filled length
                    // as the buffer.
                    T result = (T)_data.Clone();
                    result.Length = _data.Length;
                    return result;
                }

                return null;
            }
        }
    }
}
