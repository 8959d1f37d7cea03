/*
 * Serializes creation of PS4000 open helpers through a static flag guarded by initLock, and turns
 * the driver's asynchronous open status into an OpenResult.
 */
using System.Threading;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices
{
    public sealed partial class PS4000
    {
        public partial class AsyncOpenResult : AsyncOpenResult<PS4000>
        {
            static bool initialized = false;
            bool disposed = false;
            internal AsyncOpenResult(PS4000 device) : base(device)
            {
                lock (initLock)
                {
                    // Waits until another party clears the flag and pulses initLock; the flag is
                    // set while the lock is still held, so only one instance passes at a time.
                    while (initialized)
                        Monitor.Wait(initLock);
                    initialized = true;
                }
            }
            protected override OpenResult OpenUnitAsync()
            {
                // Only Success yields Complete; every other status, including errors, is reported
                // as Busy.
                var result = StandardDriverStatusCode.Success == DriverApi.OpenUnitAsync(out short handle) ? OpenResult.Complete : OpenResult.Busy;
                return result;
            }
        }
    }

}
