/*
 * Lists the choices of a vehicle category as a column of radio buttons and keeps their width in
 * step with the stage. Sub-categories come first, then vehicle types, each filtered to pass-thru
 * reach when the interface is J2534. Each button carries its item in Tag and shares the checked
 * and double-click handlers. After placing the buttons, the method colours and sizes them and
 * selects the choice when only one exists. Statics holds brightness steps for those colours.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.VehicleCommunications;
using Velbebex.Automotive.VehicleCommunicationInterface;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages;

/// <summary>Brightness steps for the tab-page look the wizard's radio buttons copy (category rows darker, like headers).</summary>
internal static class Statics
{
    public const int TabPageHeaderBackgroundColorBrightnessAdjustment = -24;
    public const int TabPageHeaderForegroundColorBrightnessAdjustment = 0;
    public const int TabPageBackgroundColorBrightnessAdjustment = 8;
    public const int TabPageForegroundColorBrightnessAdjustment = 0;
}

public partial class VehicleTypeOrCategoryStage
{
    /// <summary>
    /// One radio button for each sub-category and each vehicle type of the category that the selected
    /// interface can talk to; a J2534 interface only reaches vehicles with a pass-thru connection.
    /// </summary>
    private void AddRadioButtonsForCategoriesAndVehicleTypes()
    {
        bool passThruOnly = _vehicleCommunicationInterfaceDescriptor is J2534InterfaceDescriptor;

        var items = new List<object>();
        // Without J2534 the filter is always true, so every sub-category and type is listed.
        items.AddRange(_vehicleCategory.Categories.Where(c => !passThruOnly || c.ContainsVciConnectableVehicle(_vehicleCommunicationInterfaceDescriptor)));
        items.AddRange(_vehicleCategory.VehicleTypes.Where(t => !passThruOnly || t.Connections.Any(c => c is PassThruConnection)));

        // Buttons stack from a top of 20 at x 42, with 8 pixels between them: heights of 25 give
        // tops of 20, 53 and 86.
        int top = 20;
        SuspendLayout();
        foreach (object item in items)
        {
            // Category labels end in " ..."; vehicle types show their plain text.
            var radioButton = new RadioButton
            {
                AutoSize = true,
                Text = item is VehicleCategory ? $"{item} ..." : item.ToString(),
                Tag = item,
                Location = new Point(42, top),
                Font = new Font(Font.FontFamily, 11F, FontStyle.Regular),
                Padding = new Padding(6, 2, 6, 2),
            };
            radioButton.CheckedChanged += OnRadioButtonCheckedChanged;
            radioButton.MouseDoubleClick += OnRadioButtonMouseDoubleClick;
            _radioButtonsOfVehicleCategoriesOrTypes.Add(radioButton);
            Controls.Add(radioButton);
            top += radioButton.PreferredSize.Height + 8;
        }

        // The hint sits 12 pixels below the next free slot and is hidden when there is nothing to
        // choose.
        lblSelectAnOptionFromAbove.Top = top + 12;
        lblSelectAnOptionFromAbove.Visible = items.Count > 0;

        UpdateColorsOfRadioButtons();
        UpdateWidthsOfRadioButtons();
        SelectVehicleCategoryOrTypeIfOnlyOneRadioButtonExists();
        ResumeLayout(true);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // The pattern also skips a null list, so a resize before the buttons exist does nothing.
        if (_radioButtonsOfVehicleCategoriesOrTypes is { Count: > 0 })
        {
            UpdateWidthsOfRadioButtons();
        }
    }
}
