using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.TimeSignal;

/// <summary>
/// Whether the time view follows the selected region (after a capture stops) or the incoming signal.
/// </summary>
internal sealed partial class VibrationSignalPanel
{
    private bool snapToSelectedRegion;

    public bool SnapToSelectedRegion => snapToSelectedRegion;

    public void SetSnapToSelectedRegion(bool snap)
    {
        snapToSelectedRegion = snap;
    }

    /// <summary>
    /// Repaints the graph with its markers (the stored markers are drawn by the graph itself). It does not move
    /// the selection marker: <see cref="UpdateTimeMarkerFromNewViewRange"/> ends by calling this.
    /// </summary>
    private void UpdateMarkerDisplay()
    {
        MainGraph.Invalidate();
    }

    /// <summary>
    /// Sets up the context menu for where it opens: markers can be placed on a stopped capture with a
    /// selection, the marker under the mouse removed, and the selection exported.
    /// </summary>
    private void OnContextMenuOpening(object sender, CancelEventArgs e)
    {
        var position = MainGraph.PointToClient(Cursor.Position);
        var marker = GetClosestSignalMarker(position);
        bool stoppedWithData = !IsCapturing() && !_interfaceManager.SignalHistory.Signals.AllElementsHoldDefaultValue;
        bool hasSelection = stoppedWithData && _interfaceManager.CurrentSelection is not null;

        timeSignalContextMenu.SetMarkerPosition(new Velbebex.Numerics.Point<double>(MainGraph.XAxis.ScreenToSignalX(position.X), 0));
        timeSignalContextMenu.SetSelectedMarker(marker);
        timeSignalContextMenu.DisableAllItems();
        timeSignalContextMenu.SetPlaceMarkerEnabled(hasSelection);
        timeSignalContextMenu.SetRemoveMarkerEnabled(stoppedWithData && marker is not null);
        timeSignalContextMenu.SetExportEnabled(hasSelection);
        if (hasSelection)
        {
            timeSignalContextMenu.RebuildChannelMenu();
        }
    }
}
