/*
 * Holds the display state for one vibration table: the aggregated data set for the selected
 * vibration type, plus its header, description, colour and visibility, and raises PropertyChanged
 * for each so a bound view can refresh. Incoming analyser results go through UpdateResults to
 * ApplyResults, which builds an aggregate with VibrationAggregation.BuildAggregate and stores it,
 * disposing the previous set. SelectVibrationType switches the type, re-enables updates and
 * reapplies the settings' current results straight away. Deactivate hides the table and blocks
 * result updates until the next selection. SetVibrationSettings must be called before a selection
 * can refresh from stored results.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;


internal sealed class VibrationTableViewModel : INotifyPropertyChanged, IDisposable
{
    VibrationSettings vibrationSettings;
    bool isDisposed;

    VibrationDataSet detailedTableData;

    public VibrationDataSet DetailedTableData
    {
        get { return detailedTableData; }
        private set
        {
            // An equal value returns early; otherwise the old set is disposed, so this object owns
            // every set it holds and a replaced set must not be used afterwards.
            if (detailedTableData == value)
                return;

            if (detailedTableData is not null)
                detailedTableData.Dispose();
            detailedTableData = value;
            // The header is refreshed before the notification and the description after it; the
            // header keeps its previous text when the new set is null or its first vibration has
            // no display name.
            UpdateVibrationTableHeader();
            OnPropertyChanged();
            UpdateVibrationTableDescription();
        }
    }
    string vibrationTableHeader = string.Empty;

    public string VibrationTableHeader
    {
        get { return vibrationTableHeader; }
        private set
        {
            if (vibrationTableHeader == value)
                return;

            vibrationTableHeader = value;
            OnPropertyChanged();
        }
    }

    string vibrationTableDescription = string.Empty;

    public string VibrationTableDescription
    {
        get { return vibrationTableDescription; }
        private set
        {
            if (vibrationTableDescription == value)
                return;

            vibrationTableDescription = value;
            OnPropertyChanged();
        }
    }

    Color vibrationTableColor;

    public Color VibrationTableColor
    {
        get { return vibrationTableColor; }
        private set
        {
            if (vibrationTableColor == value)
                return;

            vibrationTableColor = value;
            OnPropertyChanged();
        }
    }

    VibrationType vibrationType;

    public VibrationType GetVibrationType()
    {
        return vibrationType;
    }

    private void ChangeVibrationType(VibrationType vibrationType)
    {
        // The colour is recomputed only when the type actually changes.
        if (this.vibrationType == vibrationType)
            return;

        this.vibrationType = vibrationType;
        UpdateVibrationTableColor();
    }
    bool visible = false;
    bool updateCallsDisabled = false;

    internal bool Visible
    {
        get { return visible; }
        private set
        {
            if (visible == value)
                return;

            visible = value;
            OnPropertyChanged();
        }
    }

    bool DisableUpdateCalls
    {
        get { return updateCallsDisabled; }
        set { updateCallsDisabled = value; }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void SetVibrationSettings(VibrationSettings vibrationSettings)
    {
        this.vibrationSettings = vibrationSettings;
    }

    internal void SelectVibrationType(VibrationType vibrationType)
    {
        ChangeVibrationType(vibrationType);
        // Clears the block set by Deactivate, then refreshes at once from the stored results
        // instead of waiting for the next UpdateResults call.
        DisableUpdateCalls = false;
        UpdateForVisibility();
    }

    internal void Deactivate()
    {
        DisableUpdateCalls = true;
        Visible = false;
    }
    internal void UpdateResults(VibrationAnalyserAllChannelResults resultsSet)
    {
        if (!DisableUpdateCalls)
            ApplyResults(resultsSet);
    }
    private void Dispose(bool isDisposing)
    {
        if (isDisposed)
            return;

        if (isDisposing)
        {
            // Assigning through the setter disposes the held data set and raises change
            // notifications; isDisposed makes repeated Dispose calls no-ops.
            DetailedTableData = null;
        }

        isDisposed = true;
    }
    private void UpdateVibrationTableHeader()
    {
        var tableData = DetailedTableData;
        string? tableHeaderName = tableData is null ? null : tableData.GetVibrations().FirstOrDefault()?.DisplayName;

        if (!string.IsNullOrEmpty(tableHeaderName))
            VibrationTableHeader = tableHeaderName;
    }

    private void UpdateVibrationTableDescription()
    {
        var tableData = DetailedTableData;
        string? tableDescription = tableData is null ? null : tableData.GetVibrationTypeInfo();

        // A missing set or missing type info gives an empty description rather than null.
        if (tableDescription is null)
            tableDescription = string.Empty;

        VibrationTableDescription = tableDescription;
    }

    private void UpdateVibrationTableColor()
    {
        Color color = VibrationColors.GetVibrationColor(GetVibrationType());
        VibrationTableColor = color;
    }

    private void ApplyResults(VibrationAnalyserAllChannelResults resultsSet)
    {
        VibrationDataSet detailedTableData = VibrationAggregation.BuildAggregate(GetVibrationType(), resultsSet);
        // Visibility is set before the data, so listeners see the Visible change first; a set
        // without rows hides the table but is still stored.
        Visible = detailedTableData.HasRows();
        DetailedTableData = detailedTableData;
    }
    private void OnPropertyChanged([CallerMemberName] string? propertyName = "")
    {
        // Copying the delegate to a local keeps a handler removed between the null check and the
        // call from causing a null invocation.
        PropertyChangedEventHandler? propertyChanged = PropertyChanged;
        if (propertyChanged is null)
            return;

        propertyChanged(this, new(propertyName));
    }

    private void UpdateForVisibility()
    {
        // Returns quietly when no settings were given or no results are stored yet, which leaves
        // the current table unchanged.
        VibrationSettings? vibrationSettings = this.vibrationSettings;
        if (vibrationSettings is null)
            return;

        VibrationAnalyserAllChannelResults? resultsSet = vibrationSettings.CurrentResultsSet;
        if (resultsSet is null)
            return;

        ApplyResults(resultsSet);
    }
}
