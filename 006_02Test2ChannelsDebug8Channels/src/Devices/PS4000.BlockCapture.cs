/*
 * Starts a block capture on the driver, passing the timebase's pre- and post-trigger sample
 * counts, rate and unit codes, then sets State to Running if the status check returns Ok, or Ready
 * otherwise.
 */
#pragma warning disable 420,1591

using System;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Adc;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices;

public sealed unsafe partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
{
    private void StartBlockCapture()
    {
        EnsureHandleValid();
        try
        {
            int timeIndisposed = 0;
            // Holding DriverLock keeps this call from overlapping other driver calls that take the
            // same lock.
            lock (DriverLock)
            {
                State = CheckStatus(DriverApi.RunBlock(Handle, timeBase.GetPreTriggerSamples(), timeBase.GetPostTriggerSamples(), timeBase.GetRateCode(), timeBase.GetUnitCode(), out timeIndisposed, DriverParameter, channelSettings, IntPtr.Zero)) == StandardDriverStatusCode.Ok ? DeviceStates.Running : DeviceStates.Ready;
            }
        }
        catch (ConverterException)
        {
            // ConverterException propagates unchanged instead of going through
            // HandleDriverException.
            throw;
        }
        catch (Exception ex) { HandleDriverException(ex); }
    }
}

#pragma warning restore 420,1591
