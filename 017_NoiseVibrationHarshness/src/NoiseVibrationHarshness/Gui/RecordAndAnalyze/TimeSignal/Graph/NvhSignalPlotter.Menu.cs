/*
 * A right-click menu for a time-signal graph that places or removes signal markers and exports the
 * selected data range as CSV, PDDATA or WAV. The owner supplies a file-name provider, a UI invoker
 * and a cancel callback through the setters, and the export path calls them directly, so they must
 * be set before a CSV or WAV export is clicked. The owner also sets the marker position and
 * selected marker before the menu opens, and the marker click handlers read them. PDDATA export
 * hands a factory to the add-time-data action, while CSV and WAV go through a save dialog, a modal
 * progress form and a cancellable background task.
 */
using System.Globalization;
using System.IO;
using System.Text;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.DataRangeExporter;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.TimeSignal;
using NoiseVibrationHarshness.Properties;
using Point = Velbebex.Numerics.Point<double>;
using Velbebex.Common;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Vibrations;
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;

internal sealed class SignalContextMenu : ContextMenuStrip
{
    /// <summary>
    /// Both formats are parsed once per type: the first is filled with the file extension when
    /// memory runs out, the second with the exception message of any other export failure.
    /// </summary>
    private static readonly CompositeFormat CannotExportMoreThanMaxErrorMessage = CompositeFormat.Parse(Resources.TimeSignalContextMenu_OnExport_Unable_to_export_this_amount_of_data_to__file__Try_selecting_a_smaller_area);
    private static readonly CompositeFormat RuntimeErrorMessage = CompositeFormat.Parse(Resources.TimeSignalContextMenu_UnableToSaveFileError);

    /// <summary>What the WAV export menu puts before each channel's name.</summary>
    internal const string ChannelsMenuItemAppendText = "Channel: ";

    private readonly VibrationSettings _vibrationSettings;
    private readonly InterfaceManager _interfManager;
    private readonly ToolStripMenuItem _removeMarkerToolStripStripMenuItem;
    private readonly ToolStripMenuItem _removeMarkersToolStripMenuItem;
    private readonly ToolStripMenuItem _exportCsvToolStripMenuItem;
    private readonly ToolStripMenuItem _exportPddataToolStripMenuItem;
    private readonly ToolStripMenuItem _exportWavToolStripMenuItem;
    private readonly Action<Func<CancellationToken, ISignalHistorySavable>> _addTimeDataAction;
    private bool _disposed;
    /// <summary>
    /// Returns a folder path that becomes the save dialog's initial directory and the basis for the
    /// suggested file name.
    /// </summary>
    private Func<string> _fileNameProvider;
    /// <summary>
    /// Runs an action on the UI thread; the export task uses it to close the progress form from the
    /// worker thread.
    /// </summary>
    private Action<Action> _uiInvoker;
    /// <summary>
    /// Gets false just before an export's progress form opens and true whenever that form closes.
    /// </summary>
    private Action<bool> _cancelCallback;
    /// <summary>
    /// Only X is used, as the time position passed when placing a marker.
    /// </summary>
    private Point _markerPosition;
    /// <summary>
    /// May be null, in which case the remove item does nothing.
    /// </summary>
    private SignalTimeMarker _selectedMarker;

    public SignalContextMenu(Action<Func<CancellationToken, ISignalHistorySavable>> addTimeDataAction, InterfaceManager interfManager, VibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;
        _removeMarkerToolStripStripMenuItem = new ToolStripMenuItem(Resources.VibrationAnalyser_RemoveMarker, null, RemoveMarkerToolStripMenuItemClicked) { AutoSize = true };
        // Despite the field name, this item places a marker at the stored marker position.
        _removeMarkersToolStripMenuItem = new ToolStripMenuItem(Resources.VibrationAnalyser_InitializeComponent_Place_Signal_Marker, null, PlaceMarkerToolStripMenuItemClicked) { AutoSize = true };
        // This item has no click handler of its own; its dropdown stays empty until
        // RebuildChannelMenu fills it.
        _exportWavToolStripMenuItem = new ToolStripMenuItem(Resources.TimeSignalContextMenu_Export_To_WAV) { AutoSize = true, DropDown = { AutoSize = true } };
        _addTimeDataAction = addTimeDataAction;
        _interfManager = interfManager;
        _exportCsvToolStripMenuItem = new ToolStripMenuItem(Resources.TimeSignalContextMenu_Export_To_CSV, null, ExportCsvToolStripMenuItemClicked) { AutoSize = true };
        _exportPddataToolStripMenuItem = new ToolStripMenuItem(Resources.TimeSignalContextMenu_Export_To_PDDATA, null, ExportPddataToolStripMenuItemClicked);
        Items.AddRange(new ToolStripItem[]{_removeMarkersToolStripMenuItem, _removeMarkerToolStripStripMenuItem, _exportCsvToolStripMenuItem, _exportPddataToolStripMenuItem, _exportWavToolStripMenuItem});
    }

    public Func<string> GetFileNameProvider()
    {
        return _fileNameProvider;
    }

    public void SetFileNameProvider(Func<string> fileNameProvider)
    {
        _fileNameProvider = fileNameProvider;
    }

    public Action<Action> GetUiInvoker()
    {
        return _uiInvoker;
    }

    public void SetUiInvoker(Action<Action> uiInvoker)
    {
        _uiInvoker = uiInvoker;
    }

    public Action<bool> GetCancelCallback()
    {
        return _cancelCallback;
    }

    public void SetCancelCallback(Action<bool> cancelCallback)
    {
        _cancelCallback = cancelCallback;
    }

    public Point GetMarkerPosition()
    {
        return _markerPosition;
    }

    public void SetMarkerPosition(Point markerPosition)
    {
        _markerPosition = markerPosition;
    }

    public SignalTimeMarker GetSelectedMarker()
    {
        return _selectedMarker;
    }

    public void SetSelectedMarker(SignalTimeMarker selectedMarker)
    {
        _selectedMarker = selectedMarker;
    }

    /// <summary>
    /// Disables every item, including the WAV parent; the three setters below re-enable them by
    /// group.
    /// </summary>
    public void DisableAllItems()
    {
        foreach (var item in Items)
        {
            ((ToolStripItem)item).Enabled = false;
        }
    }

    public void SetPlaceMarkerEnabled(bool enabled)
    {
        _removeMarkersToolStripMenuItem.Enabled = enabled;
    }

    public void SetRemoveMarkerEnabled(bool enabled)
    {
        _removeMarkerToolStripStripMenuItem.Enabled = enabled;
    }

    /// <summary>
    /// The CSV, PDDATA and WAV items are always switched together.
    /// </summary>
    public void SetExportEnabled(bool enabled)
    {
        _exportCsvToolStripMenuItem.Enabled = enabled;
        _exportPddataToolStripMenuItem.Enabled = enabled;
        _exportWavToolStripMenuItem.Enabled = enabled;
    }

    public void RebuildChannelMenu()
    {
        var channelsConfiguration = _vibrationSettings.ChannelsConfiguration;
        var activeChannelsConfiguration = channelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive();

        // Clear does not dispose the removed items, so they are disposed first to release their
        // handles.
        foreach (var item in _exportWavToolStripMenuItem.DropDownItems.OfType<IDisposable>().ToList()) item.Dispose();
        _exportWavToolStripMenuItem.DropDownItems.Clear();
        var menuItem = new ToolStripMenuItem(Resources.TimeSignalContextMenu_Eport_To_WAV_All, null, ExportWavAllToolStripMenuItemClicked) { AutoSize = true };
        // The dropdown always starts with the "all channels" item and a separator, even when no
        // channel qualifies.
        _exportWavToolStripMenuItem.DropDownItems.AddRange([menuItem, new ToolStripSeparator()]);
        // Only enabled, non-strobe channels of the active configuration get an item; with two such
        // channels the dropdown holds All, a separator and two "Channel: <name>" entries.
        foreach (var channel in activeChannelsConfiguration.SparseValuesWhere(p=>p.IsEnabled && p.IsNonStrobe))
        {
            // The channel value is stored in Tag, which the per-channel click handler reads back
            // to choose what to export.
            var toolStripMenuItem = new ToolStripMenuItem($"{ChannelsMenuItemAppendText}{channelsConfiguration.GetChannelNameForDisplay(channel)}", null, ExportWavChannelToolStripMenuItemClicked) { Text = $"{ChannelsMenuItemAppendText}{channelsConfiguration.GetChannelNameForDisplay(channel)}", AutoSize = true, Tag = channel };
            _exportWavToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The flag keeps repeated Dispose calls from disposing the items twice, while the base
        // class is still called every time.
        if (!_disposed)
        {
            if (disposing)
            {
                _removeMarkerToolStripStripMenuItem.Dispose();
                _exportCsvToolStripMenuItem.Dispose();
                _removeMarkersToolStripMenuItem.Dispose();
                _exportPddataToolStripMenuItem.Dispose();
                _exportWavToolStripMenuItem.Dispose();
            }
            _disposed = true;
        }
        base.Dispose(disposing);
    }

    private void ExportPddataToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        var exporter = new PddataDataRangeExporter(_interfManager, _vibrationSettings);
        // No dialog here: the exporter's method is handed over as a function of a cancellation
        // token, and nothing happens if the action is null.
        _addTimeDataAction?.Invoke(exporter.GetSavableSignalHistoryForSelectedRegion);
    }

    private void ExportCsvToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        var exporter = new CsvDataRangeExporter(_interfManager, _vibrationSettings);
        GetSaveFilePathAndExport(exporter);
    }

    private void ExportWavChannelToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        // Clicks whose sender Tag is not a ChannelTag are ignored.
        if (sender is ToolStripItem { Tag: ChannelTag selectedChannel })
        {
            var exporter = new WavDataRangeExporter(_interfManager, _vibrationSettings, selectedChannel);
            GetSaveFilePathAndExport(exporter);
        }
    }

    private void GetSaveFilePathAndExport(IDataRangeExporter exporter)
    {
        // Set by the progress form's Cancel event and read after the modal form returns, to decide
        // whether to delete the partly written file.
        var cancelled = false;
        using var sfd = new SaveFileDialog
        {
            AddExtension = true,
            Filter = $"*.{exporter.FileExtension}|*.{exporter.FileExtension}",
            DefaultExt = $"*.{exporter.FileExtension}",
        };
        // The same path serves as the initial directory and as input for the exporter's next free
        // file name.
        var exportFilePath = GetFileNameProvider()();

        sfd.InitialDirectory = exportFilePath;
        sfd.FileName = exporter.GetNextValidFilename(exportFilePath);
        // Dismissing the dialog returns before any token source, form or task is created.
        if (sfd.ShowDialog() != DialogResult.OK) return;

        using var cts = new CancellationTokenSource();

        using var indicatorForm = new IndicatorForm { StartPosition = FormStartPosition.CenterParent, Height = 73, Style = ProgressBarStyle.Marquee, Message = AppResources.GetString(@"VibrationAnalyser_OnExporting", false, false) };

        // Any close of the progress form, including the one from the task's finally block, reports
        // true to the cancel callback.
        indicatorForm.FormClosing += (_, _) => GetCancelCallback()?.Invoke(true);
        indicatorForm.Cancel += (_, _) =>
        {
            cancelled = true;
            Tracer.WriteInfo("Export canceled by the user.", "", true, false, "OnIndicatorCancel", "TimeSignalContextMenu", 301);
            cts.Cancel();
        };

        // The task is created unstarted so it can be started from the form's Shown event; that way
        // it cannot close the form before ShowDialog has opened it.
        var exportThread = new Task(() =>
        {
            try
            {
                // Progress text from the exporter is marshalled to the form's thread before being
                // shown.
                exporter.CreateFile(sfd.FileName, s => indicatorForm.Invoke(() => indicatorForm.SubMessage = s), cts.Token);

            }
            catch (TaskCanceledException canceledException)
            {
                Tracer.WriteError("Canceled by the user TimeSignalContextMenu_OnExport.", "", true, "TimeSignalContextMenu_OnExport", "ClassName: TimeSignalContextMenu", 288);
                Tracer.WriteException(canceledException, true);
            }
            catch (OutOfMemoryException)
            {
                // Running out of memory is reported as too much data for the chosen file type, so
                // the user can select a smaller area.
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, CannotExportMoreThanMaxErrorMessage, $"*.{exporter.FileExtension}"), Resources.TimeSignalContextMenu_OnExport_Alert, MessageBoxButtons.OK);
            }
            catch (Exception anException)
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, RuntimeErrorMessage, anException.Message), Resources.TimeSignalContextMenu_OnExport_Alert, MessageBoxButtons.OK);
                Tracer.WriteException(anException, true);
            }
            finally
            {
                // Closing the form in finally ends ShowDialog below whether the export finished,
                // failed or was cancelled.
                GetUiInvoker()(() => indicatorForm.Close());
            }
        }, cts.Token);

        GetCancelCallback()(false);

        indicatorForm.Shown += (_, _) => exportThread.Start();
        // Blocks until the task closes the form or the user closes it.
        indicatorForm.ShowDialog();

        if (cancelled)
        {
            try
            {
                // Only cancelled exports remove their output file; a failed delete is logged and
                // not reported to the user.
                File.Delete(sfd.FileName);
            }
            catch (Exception)
            {
                Tracer.WriteInfo($"Could not delete a couple of {exporter.FileExtension} files from: {sfd.FileName}", "", true, false, "StartExport", "TimeSignalContextMenu", 325);
            }
        }
    }

    private void ExportWavAllToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        // The "all channels" item uses the same dialog-and-progress flow as CSV and single-channel
        // WAV.
        var exporter = new WavZipDataRangeExporter(_interfManager, _vibrationSettings);
        GetSaveFilePathAndExport(exporter);
    }

    private void PlaceMarkerToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        // Only the X coordinate of the stored position is passed on.
        _interfManager.PlaceSignalMark(GetMarkerPosition().X);
    }

    private void RemoveMarkerToolStripMenuItemClicked(object? sender, EventArgs e)
    {
        // The pattern skips the call when no marker is selected.
        if (GetSelectedMarker() is { } marker)
        {
            _interfManager.RemoveSignalMarker(marker.SignalMark);
        }
    }
}
