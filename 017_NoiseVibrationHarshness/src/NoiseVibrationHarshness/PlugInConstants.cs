/*
 * Three key strings that share a "plugins.nvh." prefix and a common suffix. Lookups match the
 * exact text, so editing one stops it matching anything keyed by the old text.
 */
namespace NoiseVibrationHarshness;
public static class PlugInConstants
{
    public const string ShowChangingSettingsClearsDatatWarnings = "plugins.nvh.showchangingsettingsclearsdatatwarnings__dnsad";
    public const string ShowConfirmationDialogWhenResettingCapture = "plugins.nvh.showconfirmationdialogwhenresettingcapture__dnsad";
    public const string ShowConfirmationDialogWhenRemovingVibration = "plugins.nvh.showconfirmationdialogwhenremovingvibration__dnsad";
}
