/*
 * Shows vibration analysis results as two bar graphs, each with a list table: the left column
 * holds known vibrations and the right column unknown ones. ShowResults and DisplayResults lead
 * into DoUpdate, which splits every non-null channel result into known and unknown rows and groups
 * them by vibration. It then sizes each table to the group count, resets the bars with the units
 * found, and fills a bar set and a table row per group. The shared settings flags decide which
 * column is enabled and how wide it is. Dragging one graph copies its ranges to the other, and the
 * flag from a finished drag gates further updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using BrivaVik.Ranges;
using BrivaVik.Units;

internal sealed partial class VibrationReportPanel : ResultsControlBase
{
    /// <summary>
    /// Flag set of the visible columns; it starts at None and changes only through
    /// SetAccelerationActive and SetMicrophoneActive.
    /// </summary>
    private PanelSelection settings;
    /// <summary>
    /// While false, DisplayResults drops incoming results; graph_DragFinished sets it from the
    /// event's flag.
    /// </summary>
    private bool _dataCanRespondToUpdates = true;

    /// <summary>
    /// Backs ZAxisRange; it starts at 1 to 7 and is not passed to either graph here.
    /// </summary>
    private RangeD xLims = new RangeD( 1, 7 );

    private RangeD pageRange;

    /// <summary>
    /// Stored and returned as given, with no range check.
    /// </summary>
    private int? selectedIndex;

    /// <summary>
    /// Both list views are filled after InitializeComponent because fillList needs the
    /// designer-created controls. fillList also calls Reset2, so the bars and items start empty.
    /// </summary>
    public VibrationReportPanel()
        : base()
    {
        SetStyle( ControlStyles.ResizeRedraw, true );
        InitializeComponent();

        settings = PanelSelection.None;

        graphControlKnown.Title.Text = NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGUI_DoUpdate_Relative_Vibration_Indices;
        graphControlUnknown.Title.Text = NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGUI_DoUpdate_Unknown_Vibration_Indices;
        graphControlKnown.Text = NoiseVibrationHarshness.Properties.Resources.KnownVibrations;
        graphControlUnknown.Text = NoiseVibrationHarshness.Properties.Resources.UnknownVibrations;
        graphControlKnown.DisplaySimpleTitles = true;
        graphControlUnknown.DisplaySimpleTitles = true;

        fillList( listViewKnown );
        fillList( listViewUnknown );

        // Each graph's drag copies its ranges onto the other graph, and the end of a drag on
        // either graph sets whether results are accepted.
        graphControlKnown.AddDragMoved( graphControlKnown_DragMoved );
        graphControlUnknown.AddDragMoved( graphControlUnknown_DragMoved );
        graphControlKnown.AddDragFinished( graph_DragFinished );
        graphControlUnknown.AddDragFinished( graph_DragFinished );
        graphControlKnown.BarClickedEvent += graphControlKnown_BarClicked;
        graphControlUnknown.BarClickedEvent += graphControlUnknown_BarClicked;

        // Overrides the light green set in the designer, so only the known graph keeps that color.
        graphControlUnknown.SetBarColor( Color.LightBlue );
    }

    #region PlotExtra Members

    public override string ReportTitle => NoiseVibrationHarshness.Properties.Resources.KnownVibrations;

    public override string SectionName => NoiseVibrationHarshness.Properties.Resources.UnknownVibrations;

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public override RangeD XAxisRange
    {
        // The getter reads only the unknown graph; the setter writes both graphs so their
        // acceleration ranges stay equal.
        get => graphControlUnknown.GetAccelRange();
        set { var rangeR = value;
              graphControlKnown.SetAccelRange( rangeR );
              graphControlUnknown.SetAccelRange( rangeR ); }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public override RangeD YAxisRange
    {
        // Same as XAxisRange, but for the microphone range.
        get => graphControlUnknown.GetMicRange();
        set { var rangeR = value;
              graphControlKnown.SetMicRange( rangeR );
              graphControlUnknown.SetMicRange( rangeR ); }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public override RangeD ZAxisRange { get => xLims; set => xLims = value; }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public override RangeD PageRange { get => pageRange; set => pageRange = value; }

    public int? GetSelectedIndex()
    {
        return selectedIndex;
    }

    public void SetSelectedIndex( int? value )
    {
        selectedIndex = value;
    }

    /// <summary>
    /// Enables or disables the acceleration graph and table.
    /// </summary>
    public void SetAccelerationActive( bool show )
    {
        // With show true the acceleration bit is added to the current flags, and with show false
        // only the microphone bit is kept. For example, None becomes AccelerationOnly, and after
        // SetMicrophoneActive(true) that becomes Both. Masking with Both keeps the result within
        // the two defined bits.
        var settingToSet = PanelSelection.Both;
        settingToSet = settingToSet & ( show ? PanelSelection.AccelerationOnly | settings : PanelSelection.MicrophoneOnly & settings );

        settings = settingToSet;
        ApplyPanelLayout();
    }

    /// <summary>
    /// Reads the unknown graph because ApplyPanelLayout enables it exactly when the microphone bit
    /// is on.
    /// </summary>
    public bool IsMicrophoneEnabled()
    {
        return graphControlUnknown.Enabled;
    }

    /// <summary>
    /// Enables or disables the microphone graph and table.
    /// </summary>
    public void SetMicrophoneActive( bool show )
    {
        // Mirror of SetAccelerationActive: with show true the microphone bit is added, and with
        // show false only the acceleration bit is kept.
        var settingToSet = PanelSelection.Both;
        settingToSet = settingToSet & ( show ? PanelSelection.MicrophoneOnly | settings : PanelSelection.AccelerationOnly & settings );

        settings = settingToSet;
        ApplyPanelLayout();
    }

    /// <summary>
    /// Column 0 of both inner tables holds the known graph and list and follows the acceleration
    /// bit; column 1 holds the unknown pair and follows the microphone bit.
    /// </summary>
    public void ApplyPanelLayout()
    {
        graphControlKnown.Enabled = settings == PanelSelection.Both || settings == PanelSelection.AccelerationOnly;
        graphControlUnknown.Enabled = settings == PanelSelection.Both || settings == PanelSelection.MicrophoneOnly;

        // With None both inner tables are hidden and all their columns are set to zero width.
        var visible = settings != PanelSelection.None;
        tableLayoutPanelKnownTable.Visible = visible;
        tableLayoutPanelTitles.Visible = visible;

        switch ( settings )
        {
            case PanelSelection.None:
                tableLayoutPanelTitles.ColumnStyles[0] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelTitles.ColumnStyles[1] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelKnownTable.ColumnStyles[0] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelKnownTable.ColumnStyles[1] = new ColumnStyle( SizeType.Absolute, 0F );
                break;
            // A hidden column is given a fixed width of zero, and the shown one takes 100 percent,
            // so it fills the row.
            case PanelSelection.MicrophoneOnly:
                tableLayoutPanelTitles.ColumnStyles[0] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelTitles.ColumnStyles[1] = new ColumnStyle( SizeType.Percent, 100F );
                tableLayoutPanelKnownTable.ColumnStyles[0] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelKnownTable.ColumnStyles[1] = new ColumnStyle( SizeType.Percent, 100F );
                break;
            case PanelSelection.AccelerationOnly:
                tableLayoutPanelTitles.ColumnStyles[0] = new ColumnStyle( SizeType.Percent, 100F );
                tableLayoutPanelTitles.ColumnStyles[1] = new ColumnStyle( SizeType.Absolute, 0F );
                tableLayoutPanelKnownTable.ColumnStyles[0] = new ColumnStyle( SizeType.Percent, 100F );
                tableLayoutPanelKnownTable.ColumnStyles[1] = new ColumnStyle( SizeType.Absolute, 0F );
                break;
            case PanelSelection.Both:
                tableLayoutPanelTitles.ColumnStyles[0] = new ColumnStyle( SizeType.Percent, 50F );
                tableLayoutPanelTitles.ColumnStyles[1] = new ColumnStyle( SizeType.Percent, 50F );
                tableLayoutPanelKnownTable.ColumnStyles[0] = new ColumnStyle( SizeType.Percent, 50F );
                tableLayoutPanelKnownTable.ColumnStyles[1] = new ColumnStyle( SizeType.Percent, 50F );
                break;
        }
    }

    #endregion

    public void ShowResults( VibrationAnalyserAllChannelResults fftResultsForCurrentDisplayMode )
    {
        DisplayResults( fftResultsForCurrentDisplayMode );
    }

    /// <summary>
    /// The known graph and table are always printed. The unknown pair is printed below them only
    /// when its graph is enabled, and in that case each pair gets half the height.
    /// </summary>
    public override void Print( Graphics g, Rectangle area )
    {
        var width = area.Width;
        var x = area.X;
        var currentY = area.Y;
        var yOutputHeight = area.Height;
        if ( graphControlUnknown.Enabled )
        {
            yOutputHeight /= 2;
        }

        // Each half splits 10/16 to the graph and the rest to the table; for an area 800 high with
        // both pairs, yOutputHeight is 400, the graph gets 250 and the table 150.
        var yHeight = yOutputHeight * 10 / 16;
        var remainingYHeight = yOutputHeight - yHeight;

        var knownGraphRectangle = new Rectangle( x, currentY, width, yHeight );
        graphControlKnown.Print( g, knownGraphRectangle );
        currentY += knownGraphRectangle.Height;

        var rKnown = new Rectangle( x, currentY, width, remainingYHeight );
        listViewKnown.Print( g, rKnown );
        currentY += rKnown.Height;

        if ( !graphControlUnknown.Enabled )
            return;

        var unknownGraphRectangle = new Rectangle( x, currentY, width, yHeight );
        graphControlUnknown.Print( g, unknownGraphRectangle );
        currentY += unknownGraphRectangle.Height;

        var rUnknown = new Rectangle( x, currentY, width, remainingYHeight );
        listViewUnknown.Print( g, rUnknown );
    }

    /// <summary>
    /// Both graphs are emptied and their units reset to StaticUnits.Unit before the list items are
    /// cleared.
    /// </summary>
    public override void Reset2()
    {
        clearBars( StaticUnits.Unit, StaticUnits.Unit );
        base.Reset2();
        listViewUnknown.Items.Clear();
        listViewKnown.Items.Clear();
    }

    /// <summary>
    /// Only finite, non-microphone bars of the enabled graphs can raise max above 1. A largest bar
    /// of 5 gives a range from XAxisRange.Low to 5.5. If no bar exceeds 1, the range is null and
    /// the result false.
    /// </summary>
    public override bool TryGetDisplayRange( out RangeD range )
    {
        var max = 1.0;
        if ( graphControlKnown.Enabled )
            setRangesMax( graphControlKnown.Data, ref max );
        if ( graphControlUnknown.Enabled )
            setRangesMax( graphControlUnknown.Data, ref max );

        range = max > 1 ? new RangeD( XAxisRange.Low, max * 1.1 ) : null;
        return range is not null;
    }

    /// <summary>
    /// Same as TryGetDisplayRange but over microphone bars only, with YAxisRange.Low as the lower
    /// end.
    /// </summary>
    public override bool TryGetScaledRange( out RangeD range )
    {
        var max = 1.0;
        if ( graphControlKnown.Enabled )
            setMicRangesMax( graphControlKnown.Data, ref max );
        if ( graphControlUnknown.Enabled )
            setMicRangesMax( graphControlUnknown.Data, ref max );

        range = max > 1 ? new RangeD( YAxisRange.Low, max * 1.1 ) : null;
        return range is not null;
    }

    protected override void DisplayResults( VibrationAnalyserAllChannelResults fftResults )
    {
        // Results that arrive while updates are blocked are not queued; they are lost.
        if ( !_dataCanRespondToUpdates || fftResults == null )
            return;

        DoUpdate( fftResults );
    }

    #region Generating Non MathResult SimpleReports From FFtResult

    /// <summary>
    /// The designer wires this and the next two handlers to listViewKnown only, so hovering or
    /// clicking the unknown table does nothing here.
    /// </summary>
    private void listView1_MouseClick( object? sender, MouseEventArgs e )
    {
        // Figures out if the mouse is over something
        // The reason listView1.FocusedItem.Bounds.Contains( e.Location ) isn't used is because
        // the whole row is selected / has bounds related to it not just a specific item
        var mouseOveritem = listViewKnown.GetItemAt( e.X, e.Y );

        if ( mouseOveritem == null || mouseOveritem.Tag == null )
            return;

        // Row tags are set to the group's Vibration by setData, so a tagged row opens help for
        // that vibration.
        var myVibration = mouseOveritem.Tag as Vibration;
        if ( myVibration != null )
        {
            InformationDisplayController.LoadHelpFileForGivenVibration( this, myVibration );
        }
    }

    private void listView1_MouseLeave( object? sender, EventArgs e )
    {
        this.Cursor = Cursors.Default;
    }

    private void listView1_MouseMove( object? sender, MouseEventArgs e )
    {
        var mouseOveritem = listViewKnown.GetItemAt( e.X, e.Y );

        /* Null returned if nothing is under the mouse hence why this is handled first
        * Assumes nothing has been selected or hovered if nothing is there
        */
        if ( mouseOveritem == null || mouseOveritem.Tag == null || !( mouseOveritem.Tag is Vibration ) )
        {
            this.Cursor = Cursors.Default;
            toolTip1.Hide();

            return;
        }

        // The tooltip is placed one cursor height below the mouse so the pointer does not cover
        // it.
        this.Cursor = Cursors.Help;
        var myVibration = mouseOveritem.Tag as Vibration;
        if ( myVibration == null )
            return;

        toolTip1.Show( myVibration.ToolTipHeader, myVibration.ToolTipText, listViewKnown, new Point( e.Location.X, e.Location.Y + this.Cursor.Size.Height ) );
    }

    /// <summary>
    /// Selects the first known-table row whose tag equals the clicked bar's vibration; fillBar and
    /// setData give the bar and the row the same ResultSet.Id tag.
    /// </summary>
    private void graphControlKnown_BarClicked( Control sender, BarGraphData<Vibration> bar )
    {
        foreach ( ListViewItem item in listViewKnown.Items )
        {
            if ( item.Tag == null || !item.Tag.Equals( bar.Tag ) )
                continue;

            item.Selected = true;
            listViewKnown.Focus();
            return;
        }
    }

    private void graphControlUnknown_BarClicked( Control sender, BarGraphData<Vibration> bar )
    {
        foreach ( ListViewItem item in listViewUnknown.Items )
        {
            if ( item.Tag == null || !item.Tag.Equals( bar.Tag ) )
                continue;

            item.Selected = true;
            listViewUnknown.Focus();
            return;
        }
    }

    /// <summary>
    /// Both graphs share this handler, so a finished drag on either graph turns updates on or off
    /// for the whole panel.
    /// </summary>
    private void graph_DragFinished( object? sender, BoolValueEventArgs e )
    {
        _dataCanRespondToUpdates = e.GetFlag();
    }

    /// <summary>
    /// Keeps the known graph on the same acceleration and microphone ranges as the unknown graph
    /// while it is dragged.
    /// </summary>
    private void graphControlUnknown_DragMoved( object? sender, EventArgs e )
    {
        graphControlKnown.SetAccelRange( graphControlUnknown.GetAccelRange() );
        graphControlKnown.SetMicRange( graphControlUnknown.GetMicRange() );
    }

    private void graphControlKnown_DragMoved( object? sender, EventArgs e )
    {
        graphControlUnknown.SetAccelRange( graphControlKnown.GetAccelRange() );
        graphControlUnknown.SetMicRange( graphControlKnown.GetMicRange() );
    }

    /// <summary>
    /// lv.Clear removes both the columns and the items, so only the two fixed columns exist
    /// afterwards. setData treats every column past index 1 as a channel column.
    /// </summary>
    private void fillList( ListView lv )
    {
        lv.Clear();

        lv.GridLines = true;
        lv.Columns.Add( NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGui_Vibration, NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGui_Vibration, 186,
            HorizontalAlignment.Left, 0 );
        lv.Columns.Add( NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGui_Frequency, NoiseVibrationHarshness.Properties.Resources.SimpleVibrationReportGui_Frequency, 319,
            HorizontalAlignment.Left, 0 );
        // Reset2 clears both graphs and both lists, not just lv.
        Reset2();
        lv.View = View.Details;
        lv.MultiSelect = false;
        lv.AllowColumnReorder = true;
        lv.LabelEdit = true;
        lv.Sorting = SortOrder.Ascending;
        lv.FullRowSelect = true;
    }

    /// <summary>
    /// Both graphs get the same units, so values in the two tables are formatted alike.
    /// </summary>
    private void clearBars( UnitBase accelUnit, UnitBase micUnit )
    {
        graphControlKnown.Data.Clear();
        graphControlUnknown.Data.Clear();

        graphControlKnown.MicUnit = micUnit;
        graphControlUnknown.MicUnit = micUnit;

        graphControlKnown.AccelUnit = accelUnit;
        graphControlUnknown.AccelUnit = accelUnit;
    }

    /// <summary>
    /// If no non-null result exists, nothing is cleared and the previous display stays as it was.
    /// </summary>
    private void DoUpdate( VibrationAnalyserAllChannelResults a )
    {
        var fftResultsForCurrentDisplayModeArray = a.FftResultsForCurrentDisplayMode.ToArray();
        var firstResult = fftResultsForCurrentDisplayModeArray.FirstOrDefault( fftr => fftr != null );

        var combinedVibrationResultsQuery = a.FftResultsForCurrentDisplayMode.WhereNotNull();
        var combinedUnitBaseList = combinedVibrationResultsQuery.Select( ( fftr ) => fftr.UnitBase ).ToArray();

        // Early return when there is no result.
        if ( firstResult == null )
            return;

        // The known groups are built before the units are chosen; the units only affect how
        // fillBar and setData later format and filter values.
        var combinedVibrationLists = Generate_Known_And_Unknown_VibrationGroupList( fftResultsForCurrentDisplayModeArray, true ).ToArray();
        var groupCount = combinedVibrationLists.Length;
        var unknownVibrationLists = Generate_Known_And_Unknown_VibrationGroupList( fftResultsForCurrentDisplayModeArray, false ).ToArray();

        // The rows are created before the bars are cleared, so setData can write into existing
        // rows by index.
        doTable( listViewKnown, groupCount );
        doTable( listViewUnknown, unknownVibrationLists.Length );

        if ( combinedUnitBaseList.Length > 0 )
        {
            // The first acceleration unit goes to the acceleration side and the first other unit
            // to the microphone side; a side with no matching channel falls back to
            // StaticUnits.Unit.
            UnitBase firstAccel = combinedUnitBaseList.FirstOrDefault( ( unit ) => AccelerationUnitConverter.IsAcceleration( unit ) ) ?? StaticUnits.Unit;
            UnitBase firstMicVibration = combinedUnitBaseList.FirstOrDefault( ( unit ) => !AccelerationUnitConverter.IsAcceleration( unit ) ) ?? StaticUnits.Unit;

            clearBars( firstAccel, firstMicVibration );
        }

        // Both calls use firstResult, so the frequency unit of the first non-null channel labels
        // every row.
        addDataToBars( combinedVibrationLists, graphControlKnown, listViewKnown, firstResult );
        addDataToBars( unknownVibrationLists, graphControlUnknown, listViewUnknown, firstResult );
    }

    #region Helper Methods
    #region SimplifyingAnalyzerReports
    /// <summary>
    /// Each report result of each non-null channel becomes one row. GroupBy keeps the groups in the
    /// order their vibration first appears and keeps channel order within a group, so one group
    /// holds the same vibration across channels.
    /// </summary>
    private static IEnumerable<IGrouping<Vibration, ResultRow>> Generate_Known_And_Unknown_VibrationGroupList( IEnumerable<IVibrationAnalyserAllChannelResults> combinedFftResults, bool known )
    {
        return combinedFftResults.WhereNotNull()
            .SelectMany( fftr => fftr.ReportResults.Where( vr => vr.Id.Known == known ).Select( vr => BuildResultRow( fftr, vr ) ) )
            .GroupBy( row => row.ResultSet.Id );
    }

    /// <summary>
    /// A channel counts as a microphone whenever its unit is not an acceleration unit. Its color
    /// comes from its channel index, so the bars and column headers of one channel match.
    /// </summary>
    private static ResultRow BuildResultRow( IVibrationAnalyserAllChannelResults fftResult, VibrationResultSet vrs )
    {
        return new ResultRow()
        {
            ResultSet = vrs,
            LineColor = ColoredGraphLineStyles.GetLineStyle( fftResult.ChannelIndex ).Color,
            ChannelTitle = fftResult.ListViewTitle,
            Notes = fftResult.Notes,
            TooltipHeader = fftResult.TooltipHeader,
            IsMathResult = fftResult is VibrationAnalyserAllChannelMathResultBase,
            IsMicrophone = AccelerationUnitConverter.IsAcceleration( fftResult.UnitBase ) == false,
        };
    }
    #endregion SimplifyingAnalyzerReports

    #region UpdatingExistingViews
    /// <summary>
    /// When the row count already matches, the existing rows are kept and setData overwrites their
    /// contents. Otherwise the rows are rebuilt as placeholders whose text and image index equal
    /// their position.
    /// </summary>
    private static void doTable( ListView listViewDataBeingViewed, int itemCount )
    {
        if ( itemCount == listViewDataBeingViewed.Items.Count )
            return;

        listViewDataBeingViewed.Items.Clear();

        for ( var i = 0; i < itemCount; i++ )
        {
            listViewDataBeingViewed.Items.Add( new ListViewItem( i.ToString( CultureInfo.CurrentCulture ), i ) );
        }
    }

    /// <summary>
    /// Metadata (names, etc) need to be added after creating a list view item,
    /// but the rows need to exist in the order you want before they are filled.
    /// That's why doTable( bla ) and setData are seperated.
    /// This way rows exist in the listView when setData is called.
    /// </summary>
    private static void setData( IGrouping<Vibration, ResultRow> group, PrintableListView listViewDataBeingViewed,
        BarGraphView<Vibration> chartBeingViewed, IVibrationAnalyserAllChannelResults fftResult, int groupListCounter )
    {
        // Columns 0 and 1 are the fixed vibration and frequency columns; any later column is a
        // channel column.
        var columnHeaders = listViewDataBeingViewed.Columns.Cast<System.Windows.Forms.ColumnHeader>();
        var columnNames = columnHeaders.Where( ( vcHeader ) => vcHeader.Index > 1 ).Select( ( vcHeader ) => vcHeader.Text ).ToArray();
        var groupNames = group.Select( ( vc ) => vc.ChannelTitle ).ToArray();

        // Channel columns are rebuilt only when they no longer match the channels of the group.
        if ( !columnNames.SequenceEqual( groupNames ) )
        {
            // All channel columns are removed before they are added again in group order.
            var listQuery = columnHeaders.Where( ( cHeader ) => cHeader.Index > 1 );
            foreach ( var cHeader in listQuery )
            {
                listViewDataBeingViewed.Columns.Remove( cHeader );
            }

            foreach ( var vChannel in group )
            {
                var listOfNameHeaders = listViewDataBeingViewed.Columns.Cast<System.Windows.Forms.ColumnHeader>().Select( ( vc ) => vc.Text );
                // A title that already matches any column, including the two fixed ones, is not
                // added again.
                var containsVibrationChannelName = listOfNameHeaders.Contains( vChannel.ChannelTitle );

                if ( containsVibrationChannelName != true )
                {
                    // The width is the measured title plus 52 pixels, with a floor of 16.
                    var headerWidth = listViewDataBeingViewed.MeasureTextWidth( vChannel.ChannelTitle ) + 52;
                    if ( vChannel.IsMathResult == false )
                    {
                        // A title with line breaks becomes one colored segment per line; only the
                        // first line takes the channel color and the rest use the default
                        // foreground.
                        var myHeaderTexts = vChannel.ChannelTitle.Split( '\n' );
                        var myHeaders = myHeaderTexts.Select( a => new NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.SimpleVibrationReport.TextColorPair { Text = a, Color = Control.DefaultForeColor } ).ToList();
                        // The first header line gets the channel's color.
                        myHeaders[0].Color = vChannel.LineColor;

                        var coloredHeader = new ColoredColumnHeader()
                        {
                            Text = vChannel.ChannelTitle,
                            Width = headerWidth > 16 ? headerWidth : 16
                        };
                        coloredHeader.SetSegments( myHeaders );
                        listViewDataBeingViewed.Columns.Add( coloredHeader );
                    }
                    else
                    {
                        listViewDataBeingViewed.Columns.Add( new System.Windows.Forms.ColumnHeader
                        {
                            Text = vChannel.ChannelTitle,
                            Width = headerWidth > 16 ? headerWidth : 16
                        } );
                    }
                }
            }
        }

        // The name and frequency of the row come from the group's first channel.
        var first_channel = group.First();

        if ( groupListCounter < listViewDataBeingViewed.Items.Count )
        {
            // Rows beyond the count made by doTable are skipped, so a group without a row shows
            // only as bars.
            listViewDataBeingViewed.Items[groupListCounter].SubItems.Clear();

            //Group Name
            listViewDataBeingViewed.Items[groupListCounter].Text = first_channel.ResultSet.Name;
            //Info Header: Contains Frequency
            listViewDataBeingViewed.Items[groupListCounter].SubItems.Add( $@"{FrequencyUnitConverter.HzToRpm( first_channel.ResultSet.Frequency, fftResult.FrequencyUnit ):0.} {fftResult.FrequencyUnit.Symbol}" );

            bool is_GForced;
            double plotValue;

            foreach ( var vc in group )
            {
                // Microphone rows are formatted in the graph's microphone unit, and all others in
                // its acceleration unit.
                var unitForChannel = vc.IsMicrophone ? chartBeingViewed.MicUnit : chartBeingViewed.AccelUnit;

                // At 1 Hz or below the amplitude is not shown. Instead a fixed value is used: -100
                // when the acceleration unit is the g-force decibel instance, otherwise 1.
                if ( vc.ResultSet.Frequency > 1 )
                {
                    is_GForced = (object)unitForChannel == (object)GForceBase.Instance;
                    plotValue = is_GForced == true ? ProcessingFunctions.FilterLessThanNanoValue( vc.ResultSet.ScaledAmplitude ) : vc.ResultSet.ScaledAmplitude;
                }
                else
                {
                    plotValue = (object)chartBeingViewed.AccelUnit == (object)GForceDecibelBase.Instance ? -100.0 : 1;
                }

                // A NaN value leaves its cell empty but still adds the subitem, so later cells
                // stay under their columns.
                var textForCollumn = double.IsNaN( plotValue ) == false ? NumericFormatter.FormatValue( unitForChannel.Create( plotValue ) ) : string.Empty;

                listViewDataBeingViewed.Items[groupListCounter].SubItems.Add( textForCollumn );
            }
            // The tag is the grouping key, so bar clicks and help lookups can match this row.
            listViewDataBeingViewed.Items[groupListCounter].Tag = first_channel.ResultSet.Id;
        }
    }

    /// <summary>
    /// Adds one bar per channel row, all with the same group number as the table row filled next.
    /// </summary>
    private static void fillBar( IEnumerable<ResultRow> rows, BarGraphView<Vibration> chartBeingViewed,
        int groupListCounter )
    {
        foreach ( var vc in rows )
        {
            // Microphone bars are never treated as g-force, so their amplitude is plotted without
            // the nano-value filter.
            var is_GForced = vc.IsMicrophone == true ? false : (object)chartBeingViewed.AccelUnit == (object)GForceBase.Instance;

            // The same rule as setData: above 1 Hz the scaled amplitude, otherwise -100 or 1
            // depending on the acceleration unit.
            var plotValue = vc.ResultSet.Frequency > 1 ? ( is_GForced ? ProcessingFunctions.FilterLessThanNanoValue( vc.ResultSet.ScaledAmplitude ) : vc.ResultSet.ScaledAmplitude )
                : (object)chartBeingViewed.AccelUnit == (object)GForceDecibelBase.Instance ? -100.0 : 1;

            chartBeingViewed.Data.Add( new BarGraphData<Vibration>( plotValue, vc.ResultSet.Name, vc.LineColor )
            {
                SmallCaption = vc.ResultSet.Id.Tag,
                Tag = vc.ResultSet.Id,
                Group = groupListCounter,
                TooltipHeader = vc.TooltipHeader,
                Notes = vc.Notes,
                IsMathResult = vc.IsMathResult,
                IsMicrophone = vc.IsMicrophone
            } );
        }
    }

    #endregion UpdatingExistingViews

    /// <summary>
    /// Raises max only to finite non-microphone bars above the current max; NaN never passes the
    /// comparison, so max stays at least at its starting value.
    /// </summary>
    private static void setRangesMax( BrivaVik.ListOfChangeables<BarGraphData<Vibration>> barGraphData, ref double max )
    {
        foreach ( var bar in barGraphData )
        {
            if ( bar.Value > max )
            {
                if ( double.IsInfinity( bar.Value ) )
                    continue;
                if ( bar.IsMicrophone )
                    continue;
                max = bar.Value;
            }
        }
    }

    /// <summary>
    /// The microphone twin of setRangesMax: only finite microphone bars can raise max.
    /// </summary>
    private static void setMicRangesMax( BrivaVik.ListOfChangeables<BarGraphData<Vibration>> barGraphData, ref double max )
    {
        foreach ( var bar in barGraphData )
        {
            if ( bar.Value > max )
            {
                if ( double.IsInfinity( bar.Value ) )
                    continue;
                if ( !bar.IsMicrophone )
                    continue;
                max = bar.Value;
            }
        }
    }

    /// <summary>
    /// The counter goes up once per group, so bar groups and table rows share the same index, which
    /// starts at 0.
    /// </summary>
    private static void addDataToBars( IEnumerable<IGrouping<Vibration, ResultRow>> myGroups, BarGraphView<Vibration> chartBeingViewed, PrintableListView listViewDataBeingViewed,
        IVibrationAnalyserAllChannelResults fftResult )
    {
        var groupListCounter = 0;

        foreach ( var group in myGroups )
        {
            //First fill chart
            fillBar( group, chartBeingViewed, groupListCounter );

            // setData runs after fillBar for the same group, reading the chart's units that
            // DoUpdate set earlier.
            setData( group, listViewDataBeingViewed, chartBeingViewed, fftResult, groupListCounter );

            groupListCounter += 1;
        }
    }

    #endregion Helper Methods

    #endregion Generating Non MathResult SimpleReports From FFtResult

    /// <summary>
    /// Both equals MicrophoneOnly | AccelerationOnly, so the bitwise combinations in the setters
    /// always land on one of the four named values.
    /// </summary>
    [Flags]
    private enum PanelSelection
    {
        None = 0,
        MicrophoneOnly = 1,
        AccelerationOnly = 2,
        Both = 3,
    }

    /// <summary>
    /// One channel's result for one vibration, carrying the channel details that the bars and table
    /// columns need.
    /// </summary>
    private struct ResultRow
    {
        public VibrationResultSet ResultSet;
        public Color LineColor;
        public string ChannelTitle;
        public string TooltipHeader;
        public string Notes;
        public bool IsMathResult;
        public bool IsMicrophone;
    }
}
