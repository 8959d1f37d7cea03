using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using BrivaVik.Controls;
using BrivaVik.Ranges;

partial class VibrationSignalPanel
{
    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _interfaceManager.PlaceSignalMarkerRequested                  -= OnPlaceSignalMarkerRequested;
            _interfaceManager.RemoveSignalMarkerRequested                 -= RemoveTimeSignalMarker;
            _interfaceManager.SignalHistorysSelectedTimeOrDurationChanged -= SignalMarkerTimeTagChanged;
            _rpmRoadSpeedBand?.Dispose();
            timeSignalContextMenu?.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        Grid grid = new Grid();
        MainGraph = new SignalViewGearChange();
        SuspendLayout();
        // 
        // MainGraph
        // 
        MainGraph.AutoScale         = false;
        MainGraph.AutoScaleX        = false;
        MainGraph.AutoScaleY        = false;
        MainGraph.BackColor         = SystemColors.Control;
        MainGraph.BorderStyle       = BorderStyle.FixedSingle;
        MainGraph.ChannelBackColor  = Color.White;
        MainGraph.ChannelCount      = 2;
        MainGraph.ChannelLayout     = ChannelLayouts.One;
        MainGraph.Dock              = DockStyle.Fill;
        grid.Color                  = Color.LightGray;
        grid.DashStyle              = DashStyle.Solid;
        grid.Visible                = true;
        MainGraph.Grid              = grid;
        MainGraph.GridVisible       = true;
        MainGraph.Location          = new Point(0, 0);
        MainGraph.Margin            = new Padding(4, 4, 4, 4);
        MainGraph.MasterYAxis       = 0;
        MainGraph.MouseDownPos      = new Point(0, 0);
        MainGraph.MouseInteractable = false;
        MainGraph.MouseMode         = MouseModes.None;
        MainGraph.MouseUpPos        = new Point(0, 0);
        MainGraph.MouseZooming      = ScrollBars.None;
        MainGraph.Name              = "MainGraph";
        MainGraph.Padding           = new Padding(53, 13, 53, 13);
        MainGraph.Page              = 0;
        MainGraph.PrintHeight       = 0;
        MainGraph.RangeX            = new RangeD(0, ConstantProvider.itk(0));
        MainGraph.ShowXAxis         = true;
        MainGraph.ShowYAxis         = false;
        MainGraph.Signal            = null;
        MainGraph.Size              = new Size(476, 454);
        MainGraph.TabIndex          = ConstantProvider.ith(158);
        MainGraph.Text              = "Time Signal";
        MainGraph.XAxisColor        = SystemColors.ControlText;
        MainGraph.XRangeOffset      = 0;
        MainGraph.MouseDown        += OnMouseDown;
        MainGraph.MouseMove        += OnSignalViewMove;
        MainGraph.MouseUp          += OnMouseUp;
        // 
        // VibrationSignalPanel
        // 
        AutoScaleDimensions = new SizeF(ConstantProvider.itj(11), ConstantProvider.itj(9));
        AutoScaleMode       = AutoScaleMode.Font;
        Controls.Add(MainGraph);
        Margin = new Padding(4, 4, 4, 4);
        Name   = "TimeSignalUserControl";
        Size   = new Size(476, 454);
        ResumeLayout(false);
    }

    #endregion
}
