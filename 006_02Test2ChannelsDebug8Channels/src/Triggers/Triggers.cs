/*
 * Declares a trigger whose source can be read and set, while its mode, threshold value and
 * auto-trigger are write-only.
 */
using Velbebex.Common.Dal.Settings;
namespace Velbebex.Devices.Triggers
{
    public interface ITrigger
    {
        ITriggerSource Source { get; set; }
        TriggerThresholdDirection Mode { set; }
        double Value { set; }
        double AutoTrigger { set; }
    }

    public interface ITriggerSource
    {
        string Name { get; }
    }
}
