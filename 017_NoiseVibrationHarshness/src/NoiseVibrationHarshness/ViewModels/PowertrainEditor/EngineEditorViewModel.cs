/*
 * Lets the user edit an engine's configuration, position and cylinder count, and keeps those
 * choices in step with the engine both ways. Changing a selected property writes the value into
 * the engine through its generated change hook. When the engine raises its change event, the
 * current values are copied back into the selections. The configuration choices come from the
 * engine database, and the cylinder-count choices are narrowed to the counts the database lists
 * for the selected configuration. Each configuration change rebuilds that list and can replace a
 * cylinder count the new configuration doesn't offer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;
using Velbebex.Collections.Generic;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public partial class EngineEditorViewModel : ObservableObject
{
    public EngineEditorViewModel(IOemFeatures oemFeatures, IPowertrain powertrain)
    {
        _engine = powertrain.Engine;

        _enginePositionVisible = oemFeatures.EnableEnginePosition;

        EngineConfigurations = new(_engineConfigurationsBacking);

        // Distinct compares whole pairs, so database engines that share a configuration and its
        // localized text appear only once.
        _engineConfigurationsBacking.AddRange(EngineManager.Current.Engines.Values.Select(
            databaseEngine => new KeyValuePair<EngineConfiguration?, string>(
                databaseEngine.EngineConfiguration,
                EnumTools.GetLocalizedString(databaseEngine.EngineConfiguration, Resources.ResourceManager, CultureInfo.CurrentCulture))).Distinct());

        UserFilteredCylinderCounts = new BindingList<int>(_userFilteredCylinders);

        // Assigning through the property can run OnSelectedEngineConfigurationChanged, which
        // writes the value back to the engine and filters the cylinder counts before the rest of
        // the constructor has run.
        SelectedEngineConfiguration = _engine.Configuration;
        SelectedCylinderCount = _engine.CylinderCount;

        var converter = new NvhEnumLocalizationConverter(typeof(EnginePosition));

        var enginePositions = new List<KeyValuePair<EnginePosition, string>>();

        foreach (var enginePosition in Enum.GetValues<EnginePosition>())
        {
            // A position whose localized text comes back null is left out of the list.
            var localized = (string?)converter.ConvertTo(enginePosition, typeof(string));

            if (localized is not null)
            {
                enginePositions.Add(new(enginePosition, localized));
            }
        }

        _enginePositions = new(enginePositions);

        powertrain.Engine.EngineChangedLegacy += EngineChanged;

        // The generated change hook only runs when the value differs from the field's default, so
        // this call makes sure the cylinder list is filled even when the hook did not run.
        UpdateFilteredCylinderCounts();

        // Copies the position into the selection as well, since nothing earlier in the constructor
        // sets it.
        EngineChanged(this, EventArgs.Empty);
    }

    private void EngineChanged(object? sender, EventArgs e)
    {
        SelectedEngineConfiguration = _engine.Configuration;
        SelectedEnginePosition = _engine.Position;
        SelectedCylinderCount = _engine.CylinderCount;
    }

    private void UpdateFilteredCylinderCounts()
    {
        var cylinderCounts = EngineManager.Current.Engines.Values
            .Where(databaseEngine => databaseEngine.EngineConfiguration == SelectedEngineConfiguration)
            .Select(dbEngine => dbEngine.CylinderCount).Distinct();

        // Raises a change notice for the configuration even when the value itself is unchanged.
        OnPropertyChanged(nameof(SelectedEngineConfiguration));

        _userFilteredCylinders.Clear();
        _userFilteredCylinders.AddRange(cylinderCounts);
        // Changes made directly to the backing collection don't reach the BindingList's listeners,
        // so bound controls have to be told to reload.
        UserFilteredCylinderCounts.ResetBindings();

        // A count of 0 is kept as it is. For example, if the new configuration offers 4 and 6 and
        // 8 is selected, the selection becomes 4, the first count in database order. If the list
        // is empty, the selection is left unchanged.
        if (SelectedCylinderCount != 0 && !cylinderCounts.Contains(SelectedCylinderCount) && UserFilteredCylinderCounts.Count > 0)
        {
            SelectedCylinderCount = UserFilteredCylinderCounts.First();
        }
    }

    private readonly ObservableCollection<KeyValuePair<EngineConfiguration?, string>> _engineConfigurationsBacking = new();
    public ReadOnlyObservableCollection<KeyValuePair<EngineConfiguration?, string>> EngineConfigurations { get; }

    private readonly Engine _engine;

    private readonly ReadOnlyCollection<KeyValuePair<EnginePosition, string>> _enginePositions;
    public ReadOnlyCollection<KeyValuePair<EnginePosition, string>> EnginePositions => _enginePositions;

    private readonly ObservableCollection<int> _userFilteredCylinders = new();
    public BindingList<int> UserFilteredCylinderCounts { get; }

    private readonly bool _enginePositionVisible;
    public bool EnginePositionVisible => _enginePositionVisible;

    [ObservableProperty]
    private EnginePosition _selectedEnginePosition;
    partial void OnSelectedEnginePositionChanged(EnginePosition value) => _engine.Position = value;

    [ObservableProperty]
    private EngineConfiguration _selectedEngineConfiguration;
    partial void OnSelectedEngineConfigurationChanged(EngineConfiguration value)
    {
        _engine.Configuration = value;
        UpdateFilteredCylinderCounts();
    }

    [ObservableProperty]
    private int _selectedCylinderCount;
    partial void OnSelectedCylinderCountChanged(int value) => _engine.CylinderCount = value;
}
