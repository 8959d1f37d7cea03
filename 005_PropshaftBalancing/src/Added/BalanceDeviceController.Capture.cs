using Velbebex.Devices;

namespace PropshaftBalancing.Device
{
    public partial class BalanceDeviceController
    {
        /// <summary>
        /// Starts the next block capture once the data of the last one has been handed on (queued by the
        /// converter's DataReady).
        /// </summary>
        private void StartNextCapture(object state)
        {
            lock (syncRoot)
            {
                // Returns when disposed, when there is no converter or when a capture is already
                // running, so a late or repeated queued call never starts a second capture.
                if (disposed || !HasConverter() || Converter.State == DeviceStates.Running)
                    return;

                try
                {
                    Converter.StartCapture();
                }
                catch (ConverterDisconnectedException)
                {
                    ScheduleConverterClose();
                }
                catch (ConverterException e)
                {
                    // Other converter errors are traced and not rethrown, and no capture is
                    // started by this call.
                    Velbebex.Common.Tracer.WriteExceptionAsInfo(e, true);
                }
            }
        }
    }
}
