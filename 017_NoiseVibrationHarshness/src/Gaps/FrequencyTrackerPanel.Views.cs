// Which views the panel offers for the current settings.
internal sealed partial class FrequencyTrackerPanel
{
    /// <summary>
    /// Shows the vehicle diagram view when the advanced options ask for it, and the three-dimensional frequency view
    /// unless an interface box has more than one axis; a hidden view that was selected gives way to the frequency view.
    /// </summary>
    private void UpdateViewAvailability()
    {
        diagramRadioButton.Visible = advancedOptions.DisplayVehicleDiagram;
        threeDimensionalFrequencyRadioButton.Visible = !HasMultiAxisBoxes();

        var current = GetCurrentRadioButton();
        if (current is not null && !current.Visible)
        {
            frequencyRadioButton.Checked = true;
        }
    }
}
