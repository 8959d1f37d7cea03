/*
 * Keeps an editable, bindable copy of a powertrain's transmission settings and gear ratios in sync
 * with the underlying Transmission, in both directions. Edits made here flow through the generated
 * On*Changed hooks into the Transmission. Changes made elsewhere arrive through its SettingChanged
 * and GearRatios.CollectionChanged events and are copied back. Engine, tach and gear-meshing
 * changes all end in DetermineRatios. Dispose must run to detach every handler hooked up in the
 * constructor.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public sealed partial class DrivetrainPanelViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Only the CalculateGearMeshing setting of this object is acted on; every other setting change
    /// is ignored.
    /// </summary>
    private readonly VibrationSettings              vibrationSettings;
    private readonly AdvancedOptions                advancedOptions;
    private          ITachController?               tachController;
    private          Transmission                   transmission;
    private          Engine                         engine;
    private          bool                           disposedValue;
    /// <summary>
    /// Captured once from the OEM feature flag at construction and exposed read-only through
    /// DatabaseEntry.
    /// </summary>
    private readonly bool                           databaseEntry;

    /// <summary>
    /// Changing the drive type also raises a change notification for FinalDriveRatioRequired.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatioRequired))]
    private TransmissionDriveType      drivetrainType =
        TransmissionDriveType.FrontWheelDrive;

    [ObservableProperty]
    public partial bool DifferentialRatioEnabled { get; private set; }

    [ObservableProperty]
    private double                     differentialRatio        = 0;

    [ObservableProperty]
    private double                     finalDriveRatio1to4      = 0;

    [ObservableProperty]
    private double                     finalDriveRatio5to6      = 0;

    [ObservableProperty]
    public partial bool TransferRatioEnabled { get; private set; }

    [ObservableProperty]
    private double                     transferRatio            = 0;

    [ObservableProperty]
    private TransmissionGearType       transmissionType         =
        TransmissionGearType.Automatic;

    /// <summary>
    /// Holds one GearRatio per entry of transmission.GearRatios, in the same order, numbered from
    /// 1, so gear n sits at index n-1.
    /// </summary>
    private readonly ObservableCollection<GearRatio>
                                       gearRatios               = [];

    [ObservableProperty]
    private bool finalDriveRatioRequired = false;

    /// <summary>
    /// Handlers are attached before the properties are copied from the transmission. Each copied
    /// value that differs from its field default runs its On*Changed hook, which writes the value
    /// straight back. A non-default drive type also runs DetermineRatios.
    /// </summary>
    public DrivetrainPanelViewModel(IOemFeatures           oemFeatures,
                                    VibrationSettings      vibrationSettings,
                                    IPowertrain            powertrain,
                                    ITachController?       tachController,
                                    AdvancedOptions        advancedOptions)
    {
        this.vibrationSettings = vibrationSettings;
        engine                 = powertrain.Engine;
        this.advancedOptions   = advancedOptions;

        this.tachController = tachController;
        this.tachController.TachInputChanged += TachInputChanged;

        transmission = powertrain.Transmission;
        transmission.GearRatios.CollectionChanged +=
            GearRatios_CollectionChanged;

        databaseEntry = oemFeatures.UseAdvancedPowertrainEditor;

        engine.SettingChanged += Engine_SettingsChanged;
        transmission.SettingChanged += Transmission_SettingsChanged;
        vibrationSettings.SettingChanged += VibrationSettings_SettingsChanged;

        // The generated setters only fire their hooks when the value changes. For example, a
        // front-wheel-drive transmission leaves DrivetrainType untouched, so DetermineRatios does
        // not run here.
        DrivetrainType = transmission.DriveType;
        TransmissionType = transmission.GearType;
        DifferentialRatio = transmission.DifferentialRatio;
        FinalDriveRatio1to4 = transmission.FinalDriveRatio1to4;
        FinalDriveRatio5to6 = transmission.FinalDriveRatio5to6;
        TransferRatio = transmission.TransferRatio;
        SetupGearRatios(transmission.GearRatios);
    }

    public bool DatabaseEntry => databaseEntry;

    /// <summary>
    /// Grows or shrinks both lists together, always at the end. Going from 4 to 6 adds gears 5 and
    /// 6 with ratio 1; going from 6 to 4 removes the last two.
    /// </summary>
    public int GearCount {
        get => GearRatios.Count;
        set {
            //Can use .Count because it is a collection of GearRatio and not a
            //  collection of UIElement
            if (GearRatios.Count < value)
            {
                // The local GearRatio is added first. When the transmission's Add event then
                // arrives, both counts are equal, so GearRatios_CollectionChanged adds no
                // duplicate.
                for (int i = GearRatios.Count + 1; i <= value; i++)
                {
                    GearRatios.Add(new GearRatio(i, 1, GearRatio_RatioChanged));
                    transmission.GearRatios.Add(1);
                }
            }

            // As with adding, the local item is removed first. The following Remove event finds
            // equal counts and does not remove a second item.
            if (GearRatios.Count > value) {
                while (GearRatios.Count > value)
                {
                    GearRatios.RemoveAndDisposeAt(^1);
                    transmission.GearRatios.RemoveAt(transmission.GearRatios.Count - 1);
                }
            }
        }
    }

    public ObservableCollection<GearRatio> GearRatios => gearRatios;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Mirrors a transmission setting into the matching property, chosen by setting name; unknown
    /// names are ignored. Because the new value differs from the old one, its On*Changed hook
    /// writes the same value back to the transmission.
    /// </summary>
    private void Transmission_SettingsChanged(object? sender,
                                                SettingChangedEventArgs e)
    {
        if (sender is not Transmission transmission)
            return;

        switch (e.SettingName)
        {
            case nameof(Transmission.DriveType):
                DrivetrainType = transmission.DriveType;
                break;
            case nameof(Transmission.DifferentialRatio):
                DifferentialRatio = transmission.DifferentialRatio;
                break;
            case nameof(Transmission.FinalDriveRatio1to4):
                FinalDriveRatio1to4 = transmission.FinalDriveRatio1to4;
                break;
            case nameof(Transmission.FinalDriveRatio5to6):
                FinalDriveRatio5to6 = transmission.FinalDriveRatio5to6;
                break;
            case nameof(Transmission.TransferRatio):
                TransferRatio = transmission.TransferRatio;
                break;
            case nameof(Transmission.GearType):
                TransmissionType = transmission.GearType;
                break;
        }
    }

    /// <summary>
    /// Rebuilds or patches the local list after the transmission's list changes. The count checks
    /// skip events caused by this class's own GearCount edits. A Replace only updates the Ratio of
    /// the existing item at that index.
    /// </summary>
    private void GearRatios_CollectionChanged(object?                        sender,
                                              NotifyCollectionChangedEventArgs e)
    {
        if (sender is not ObservableCollection<double> gearRatios)
            return;

        if (e.Action == NotifyCollectionChangedAction.Add && GearRatios.Count < gearRatios.Count)
        {
            for (var i = GearRatios.Count; i < gearRatios.Count; i++)
                GearRatios.Add(new(i+1, gearRatios[i], GearRatio_RatioChanged));
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove &&
                 GearRatios.Count > gearRatios.Count) //When clear and remove
            GearRatios.RemoveAt(e.OldStartingIndex);
        else if (e.Action == NotifyCollectionChangedAction.Replace)
            GearRatios[e.OldStartingIndex].Ratio = gearRatios[e.OldStartingIndex];
        else if (e.Action == NotifyCollectionChangedAction.Reset ||
                 e.Action == NotifyCollectionChangedAction.Move)
            SetupGearRatios(gearRatios);
        // GearCount is read from GearRatios.Count, so it has no notification of its own and must
        // be raised after every list change.
        OnPropertyChanged(nameof(GearCount));
    }

    /// <summary>
    /// Discards all items and renumbers from 1; an empty source leaves the list empty.
    /// </summary>
    private void SetupGearRatios(ObservableCollection<double> gearRatios)
    {
        GearRatios.Clear();
        for (var i = 1; i <= gearRatios.Count; i++)
            GearRatios.Add(new (i, gearRatios[i-1], GearRatio_RatioChanged));
        OnPropertyChanged(nameof(GearRatios));
    }

    /// <summary>
    /// Gear numbers are 1-based, so gear 3 writes index 2 of the transmission's list. That raises a
    /// Replace event, which copies the same value back into the GearRatio.
    /// </summary>
    private void GearRatio_RatioChanged(int gear)
    {
        transmission.GearRatios[gear - 1] = GearRatios[gear - 1].Ratio;
    }

    /// <summary>
    /// Any engine setting change triggers a recalculation, whatever its name.
    /// </summary>
    private void Engine_SettingsChanged(object? sender, SettingChangedEventArgs e)
    {
        DetermineRatios();
    }

    private void TachInputChanged(object? sender, EventArgs e)
    {
        DetermineRatios();
    }

    private void VibrationSettings_SettingsChanged(object? sender, SettingChangedEventArgs e)
    {
        if (e.SettingName == nameof(VibrationSettings.CalculateGearMeshing))
            DetermineRatios();
    }

    /// <summary>
    /// Runs only once; later calls do nothing because disposedValue stays true. The handlers are
    /// detached before the references are cleared, because detaching needs those objects.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                engine.SettingChanged                 -= Engine_SettingsChanged;
                transmission.GearRatios.CollectionChanged
                                                      -= GearRatios_CollectionChanged;
                vibrationSettings.SettingChanged      -= VibrationSettings_SettingsChanged;
                transmission.SettingChanged           -= Transmission_SettingsChanged;
                tachController!.TachInputChanged      -= TachInputChanged;
                transmission                          = null!;
                engine                                = null!;
                tachController                        = null;
            }

            disposedValue = true;
        }
    }

    /// <summary>
    /// Unlike the other hooks, a drive type change also recalculates through DetermineRatios after
    /// updating the transmission.
    /// </summary>
    partial void OnDrivetrainTypeChanged(TransmissionDriveType value)
    {
        transmission.DriveType = value;
        DetermineRatios();
    }

    /// <summary>
    /// This hook and the ones after it only copy the edited value into the transmission.
    /// </summary>
    partial void OnDifferentialRatioChanged(double value)
    {
        transmission.DifferentialRatio = value;
    }

    partial void OnFinalDriveRatio1to4Changed(double value)
    {
        transmission.FinalDriveRatio1to4 = value;
    }

    partial void OnFinalDriveRatio5to6Changed(double value)
    {
        transmission.FinalDriveRatio5to6 = value;
    }

    partial void OnTransferRatioChanged(double value)
    {
        transmission.TransferRatio = value;
    }

    partial void OnTransmissionTypeChanged(TransmissionGearType value)
    {
        transmission.GearType = value;
    }
}
