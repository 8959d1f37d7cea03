/*
 * One tab of advanced options: tab and group names, applying the options, and reloading the
 * values.
 */
namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

public interface IAdvancedOptionsPanel
{
    string TabName { get; }
    string GroupName { get; }

    void ApplyOptions();

    void ReloadValues();
}
