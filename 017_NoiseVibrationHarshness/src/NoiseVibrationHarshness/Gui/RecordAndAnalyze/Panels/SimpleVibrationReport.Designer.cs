using System.Windows.Forms;
using MelnoZa.Common.Controls;
using BrivaVik.Ranges;
using BrivaVik.Units;

partial class VibrationReportPanel
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region  Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
        if ( disposing && ( components != null ) )
        {
            components.Dispose();
        }

        base.Dispose( disposing );
    }

    #endregion

    #region Component Designer generated code

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( VibrationReportPanel ) );
        graphControlKnown = new VibrationBarGraph();
        listViewKnown = new PrintableListView();
        listViewUnknown = new PrintableListView();
        tableLayoutPanelTable = new DBTableLayoutPanelControl();
        tableLayoutPanelKnownTable = new TableLayoutPanel();
        tableLayoutPanelTitles = new TableLayoutPanel();
        graphControlUnknown = new VibrationBarGraph();
        tableLayoutPanelTable.SuspendLayout();
        tableLayoutPanelKnownTable.SuspendLayout();
        tableLayoutPanelTitles.SuspendLayout();
        SuspendLayout();
        // 
        // graphControlKnown
        // 
        graphControlKnown.AccelRangeY = new RangeD( 1, 0 );
        graphControlKnown.AccelUnit = StaticUnits.Unit;
        graphControlKnown.SetAccelRange( new RangeD( 1, 27 ) );
        graphControlKnown.SetMicRange( new RangeD( 1, 27 ) );
        graphControlKnown.Dock = DockStyle.Fill;
        graphControlKnown.ErrorMessage = "";
        graphControlKnown.ErrorOccurred = false;
        graphControlKnown.HighContrastTextColor = System.Drawing.Color.White;
        graphControlKnown.Location = new System.Drawing.Point( 3, 3 );
        graphControlKnown.LowContrastTextColor = System.Drawing.Color.Black;
        graphControlKnown.MicRangeY = new RangeD( 1, 0 );
        graphControlKnown.MicUnit = StaticUnits.Unit;
        graphControlKnown.MinimumAxisWidth = 175;
        graphControlKnown.Name = "graphControlKnown";
        graphControlKnown.Padding = new System.Windows.Forms.Padding( 5 );
        graphControlKnown.Page = 0;
        graphControlKnown.PrintHeight = 0;
        graphControlKnown.ShowStats = false;
        graphControlKnown.ShrinkTextToFit = false;
        graphControlKnown.SetBarColor( System.Drawing.Color.LightGreen );
        graphControlKnown.Size = new System.Drawing.Size( 487, 484 );
        graphControlKnown.TabIndex = 1;
        graphControlKnown.Text = "barGraphView1";
        graphControlKnown.TextColorContrastThreshold = 236;
        // 
        // listViewKnown
        // 
        listViewKnown.Dock = DockStyle.Fill;
        listViewKnown.Font = new System.Drawing.Font( "Microsoft Sans Serif", 36F );
        listViewKnown.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        listViewKnown.HideSelection = false;
        listViewKnown.Location = new System.Drawing.Point( 3, 3 );
        listViewKnown.Name = "listViewKnown";
        listViewKnown.OwnerDraw = true;
        listViewKnown.Page = 0;
        listViewKnown.PrintHeight = 0;
        listViewKnown.Size = new System.Drawing.Size( 487, 484 );
        listViewKnown.TabIndex = 11;
        listViewKnown.UseCompatibleStateImageBehavior = false;
        listViewKnown.View = View.Details;
        listViewKnown.MouseClick += listView1_MouseClick;
        listViewKnown.MouseLeave += listView1_MouseLeave;
        listViewKnown.MouseMove += listView1_MouseMove;
        // 
        // listViewUnknown
        // 
        listViewUnknown.Dock = DockStyle.Fill;
        listViewUnknown.Font = new System.Drawing.Font( "Microsoft Sans Serif", 36F );
        listViewUnknown.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        listViewUnknown.HideSelection = false;
        listViewUnknown.Location = new System.Drawing.Point( 342, 3 );
        listViewUnknown.Name = "listViewUnknown";
        listViewUnknown.OwnerDraw = true;
        listViewUnknown.Page = 0;
        listViewUnknown.PrintHeight = 0;
        listViewUnknown.Size = new System.Drawing.Size( 317, 484 );
        listViewUnknown.TabIndex = 11;
        listViewUnknown.UseCompatibleStateImageBehavior = false;
        listViewUnknown.View = View.Details;
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanelTable.ColumnCount = 2;
        tableLayoutPanelTable.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTable.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTable.Controls.Add( tableLayoutPanelTitles, 0, 0 );
        tableLayoutPanelTable.Controls.Add( tableLayoutPanelKnownTable, 0, 1 );
        tableLayoutPanelTable.Dock = DockStyle.Fill;
        tableLayoutPanelTable.Location = new System.Drawing.Point( 0, 0 );
        tableLayoutPanelTable.Name = "tableLayoutPanel1";
        tableLayoutPanelTable.RowCount = 2;
        tableLayoutPanelTable.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTable.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTable.Size = new System.Drawing.Size( 488, 489 );
        tableLayoutPanelTable.TabIndex = 2;
        // 
        // tableLayoutPanelKnownTable
        // 
        tableLayoutPanelKnownTable.ColumnCount = 2;
        tableLayoutPanelTable.SetColumnSpan( tableLayoutPanelKnownTable, 2 );
        tableLayoutPanelKnownTable.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelKnownTable.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelKnownTable.Controls.Add( listViewKnown, 0, 0 );
        tableLayoutPanelKnownTable.Controls.Add( listViewUnknown, 1, 0 );
        tableLayoutPanelKnownTable.Dock = DockStyle.Fill;
        tableLayoutPanelKnownTable.Location = new System.Drawing.Point( 0, 51 );
        tableLayoutPanelKnownTable.Margin = new System.Windows.Forms.Padding( 0 );
        tableLayoutPanelKnownTable.Name = "tableLayoutPanelKnownTable";
        tableLayoutPanelKnownTable.RowCount = 1;
        tableLayoutPanelKnownTable.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelKnownTable.Size = new System.Drawing.Size( 488, 51 );
        tableLayoutPanelKnownTable.TabIndex = 228;
        // 
        // tableLayoutPanelTitles
        // 
        tableLayoutPanelTitles.ColumnCount = 2;
        tableLayoutPanelTable.SetColumnSpan( tableLayoutPanelTitles, 2 );
        tableLayoutPanelTitles.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTitles.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTitles.Controls.Add( graphControlKnown, 0, 0 );
        tableLayoutPanelTitles.Controls.Add( graphControlUnknown, 1, 0 );
        tableLayoutPanelTitles.Dock = DockStyle.Fill;
        tableLayoutPanelTitles.Location = new System.Drawing.Point( 0, 0 );
        tableLayoutPanelTitles.Margin = new System.Windows.Forms.Padding( 0 );
        tableLayoutPanelTitles.Name = "tableLayoutPanelTitles";
        tableLayoutPanelTitles.RowCount = 1;
        tableLayoutPanelTitles.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
        tableLayoutPanelTitles.Size = new System.Drawing.Size( 488, 51 );
        tableLayoutPanelTitles.TabIndex = 169;
        // 
        // graphControlUnknown
        // 
        graphControlUnknown.AccelRangeY = new RangeD( 1, 0 );
        graphControlUnknown.AccelUnit = StaticUnits.Unit;
        graphControlUnknown.SetAccelRange( new RangeD( 1, 27 ) );
        graphControlUnknown.SetMicRange( new RangeD( 1, 27 ) );
        graphControlUnknown.Dock = DockStyle.Fill;
        graphControlUnknown.ErrorMessage = "";
        graphControlUnknown.ErrorOccurred = false;
        graphControlUnknown.HighContrastTextColor = System.Drawing.Color.White;
        graphControlUnknown.Location = new System.Drawing.Point( 342, 3 );
        graphControlUnknown.LowContrastTextColor = System.Drawing.Color.Black;
        graphControlUnknown.MicRangeY = new RangeD( 1, 0 );
        graphControlUnknown.MicUnit = StaticUnits.Unit;
        graphControlUnknown.MinimumAxisWidth = 175;
        graphControlUnknown.Name = "graphControlUnknown";
        graphControlUnknown.Padding = new System.Windows.Forms.Padding( 5 );
        graphControlUnknown.Page = 0;
        graphControlUnknown.PrintHeight = 0;
        graphControlUnknown.ShowStats = false;
        graphControlUnknown.ShrinkTextToFit = false;
        graphControlUnknown.SetBarColor( System.Drawing.Color.LightGreen );
        graphControlUnknown.Size = new System.Drawing.Size( 317, 484 );
        graphControlUnknown.TabIndex = 175;
        graphControlUnknown.Text = "barGraphView1";
        graphControlUnknown.TextColorContrastThreshold = 236;
        // 
        // SimpleVibrationReportGUI
        // 
        Controls.Add( tableLayoutPanelTable );
        Name = "SimpleVibrationReportGUI";
        Size = new System.Drawing.Size( 488, 489 );
        tableLayoutPanelTable.ResumeLayout( false );
        tableLayoutPanelKnownTable.ResumeLayout( false );
        tableLayoutPanelTitles.ResumeLayout( false );
        ResumeLayout( false );
    }

    #endregion

    private VibrationBarGraph graphControlKnown;
    private DBTableLayoutPanelControl tableLayoutPanelTable;
    private PrintableListView listViewKnown;
    private PrintableListView listViewUnknown;
    private VibrationBarGraph graphControlUnknown;
    private TableLayoutPanel tableLayoutPanelTitles;
    private TableLayoutPanel tableLayoutPanelKnownTable;
    private MelnoZa.Common.Controls.ToolTip.ToolTip toolTip1 = new MelnoZa.Common.Controls.ToolTip.ToolTip();
}
