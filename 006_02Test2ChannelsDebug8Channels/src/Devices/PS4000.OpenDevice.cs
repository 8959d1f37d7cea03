#pragma warning disable 420,1591

using System;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Adc;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices;

public sealed unsafe partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
{
    private void OpenDevice()
    {
        EnsureHandleValid();
        try
        {
            int bs = 0;
            lock (DriverLock)
            {
                State = CheckStatus(DriverApi.RunBlock(Handle, timeBase.GetPreTriggerSamples(), timeBase.GetPostTriggerSamples(), timeBase.GetRateCode(), timeBase.GetUnitCode(), out bs, DriverParameter, channelSettings, IntPtr.Zero)) == StandardDriverStatusCode.Ok ? DeviceStates.Running : DeviceStates.Ready;
            }
        }
        catch (ConverterException)
        {
            throw;
        }
        catch (Exception at) { HandleDriverException(at); }
    }
}

#pragma warning restore 420,1591
