/*
 * Shows vibration analysis results as a grid of colored tables, one per vibration type, laid over
 * a percent-based table layout. DiagramHostView creates one DiagramViewModel and hands it to two
 * consumers. The DiagramPanelViewModel receives the controller, the settings and each result set,
 * while VibrationTablesPanel binds its grids to that model's tables. VibrationTablesPanel builds
 * itself in a fixed order in its constructor: the background layout, the grids placed into it,
 * their bindings, and a hidden overlay panel. Clicking a grid asks the view model for a detailed
 * view of that grid's vibration type.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram.ViewModels;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using DiagramPanelViewModel = NoiseVibrationHarshness.Gui.Diagram.ViewModels.DiagramPanelViewModel;

using Velbebex.Windows.Forms;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Displays the vibration tables of the diagram
/// </summary>
internal sealed class DiagramHostView : ResultsControlBase
{
    private readonly VibrationTablesPanel _nvhDiagramPanel;
    private readonly DiagramPanelViewModel DiagramPanelViewmodel;
    private bool disposed;

    internal DiagramHostView()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        // The same view model instance goes to both the panel view model and the tables panel, so
        // whatever the panel view model changes in it is what the grids show.
        DiagramViewModel viewModel = new DiagramViewModel();
        DiagramPanelViewmodel = new DiagramPanelViewModel(viewModel);
        _nvhDiagramPanel = new VibrationTablesPanel(viewModel) { Dock = DockStyle.Fill };
        Controls.Add(_nvhDiagramPanel);
    }

    public override string SectionName => Resources.WindowsFormDiagramView_DisplayName;

    public void ApplyVibrationController(VibrationController controller)
    {
        // Forwarded unchanged to the panel view model; the tables panel is not touched here.
        DiagramPanelViewmodel.SetVibrationController(controller);
    }

    public void ApplyVibrationSettings(VibrationSettings settings)
    {
        DiagramPanelViewmodel.SetVibrationSettings(settings);
    }

    protected override void Dispose(bool disposing)
    {
        // The flag makes a repeated Dispose call skip the child disposal while still passing on to
        // the base class.
        if (!disposed)
        {
            if (disposing)
            {
                _nvhDiagramPanel?.Dispose();
            }

            disposed = true;
        }

        base.Dispose(disposing);
    }

    protected override void DisplayResults(VibrationAnalyserAllChannelResults vibratonAnalyserResults)
    {
        // A null result set is ignored, so the tables keep showing whatever they showed before.
        if (vibratonAnalyserResults is null)
        {
            return;
        }

        DiagramPanelViewmodel.Update(vibratonAnalyserResults);
    }
}

/// <summary>Fast double buffered panel to display the diagram</summary>
internal sealed class VibrationTablesPanel : Control
{
    private readonly bool composited = true;
    private readonly DiagramViewModel ViewModel;

    /// <summary>
    /// Maps each vibration type to its grid; filled by InitTables and read by BindVibrationTable.
    /// </summary>
    private readonly Dictionary<VibrationType, ColumnFilterGrid> tables = new();
    private DoubleBufferTableLayoutPanel? backgroundTableLayoutPanel;
    private VibrationTablePanel? tableCombiner;

    /// <summary>
    /// Holds the base extended style, read once on the first CreateParams access; -1 means it has
    /// not been read yet.
    /// </summary>
    private int cp = -1;
    private bool disposed;

    internal VibrationTablesPanel(DiagramViewModel viewModel)
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        DoubleBuffered = true;
        ViewModel = viewModel;
        // Order matters here. The layout panel must exist before InitTables adds panels to it,
        // because the null-conditional calls would otherwise skip placing them. The grids must
        // also be in the dictionary before InitBindings looks them up by type.
        InitAndAddBackgroundTableLayoutPanel(7, 5);
        InitTables();
        CombineAndShowTables();
        InitBindings();
        BindBackgroundPanel();
        CombineAndShowTables();
    }

    protected override CreateParams CreateParams
    {
        get
        {
            // On the first read the base extended style is cached in cp, so the other branch can
            // restore it; later reads keep the cached value.
            this.cp = this.cp == -1 ? base.CreateParams.ExStyle : this.cp;
            CreateParams cps = base.CreateParams;
            if (this.composited)
            {
                // Adds a fixed extended-style bit to the base style on every read.
                cps.ExStyle |= 0x04000000;
            }
            else
            {
                cps.ExStyle = this.cp;
            }
            return cps;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.backgroundTableLayoutPanel?.Dispose();
                this.tableCombiner?.Dispose();
            }
            this.disposed = true;
        }

        base.Dispose(disposing);
    }

    private static DataGridViewTextBoxColumn CreateTextColumn(string dataPropertyName, string headerText) => new()
    {
        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
        DataPropertyName = dataPropertyName,
        SortMode = DataGridViewColumnSortMode.NotSortable,
        HeaderText = headerText
    };

    /// <summary>
    /// Only the wheel and alternator pulley types count as 2D here.
    /// </summary>
    private static bool Is2DVibration(VibrationType type) => type is VibrationType.WheelVibration || type is VibrationType.AlternatorPully;

    private void CombineAndShowTables()
    {
        // Each call creates a new overlay that fills the control. It starts hidden and is placed
        // above the table layout, so showing it covers the tables.
        this.tableCombiner = new VibrationTablePanel(this.ViewModel.GetViewCoordinator());
        Controls.Add(this.tableCombiner);
        this.tableCombiner.Dock = DockStyle.Fill;
        this.tableCombiner.Hide();
        this.tableCombiner.BringToFront();
    }

    private void BindBackgroundPanel()
    {
        // Binds a property of the layout panel to a view model property; both names come from the
        // lookup, and nothing is bound if the panel was not created.
        _ = this.backgroundTableLayoutPanel?.DataBindings.Add(StringLookup.itb(47427), this.ViewModel, StringLookup.itb(47418));
    }

    private void InitAndAddBackgroundTableLayoutPanel(int row, int col)
    {
        this.backgroundTableLayoutPanel = new()
        {
            BackgroundImageLayout = ImageLayout.Center,
            ColumnCount = col,
            Dock = DockStyle.Fill,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Name = "backgroundTableLayoutPanel",
            RowCount = row,
            CellBorderStyle = TableLayoutPanelCellBorderStyle.None,
        };
        // With 5 columns each one gets 20% of the width; with 7 rows each row gets about 14.29% of
        // the height, so each set of styles sums to 100%.
        float columnWidth = 100F / col;
#pragma warning disable S3267
        for (int i = 0; i < col; i += 1)
        {
            _ = this.backgroundTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, columnWidth));
        }
        float rowHeight = 100F / row;
        for (int i = 0; i < row; i += 1)
        {
            _ = this.backgroundTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, rowHeight));
        }
#pragma warning restore S3267

        Controls.Add(this.backgroundTableLayoutPanel);
    }

    private void InitBindings()
    {
        // Only types returned by the view model are bound; a type without a grid from InitTables
        // would make the dictionary lookup below throw KeyNotFoundException.
        foreach (VibrationType vibrationType in ViewModel.GetTableVibrationTypes())
        {
            this.BindVibrationTable(vibrationType);
        }
    }

    private void BindVibrationTable(VibrationType vibrationType)
    {
        ColumnFilterGrid dataGridView = this.tables[vibrationType];
        VibrationTable table = this.ViewModel.GetVibrationTable(vibrationType);

        // The grid reads its rows through a BindingSource over the table's Rows collection.
        BindingSource bindingSource = new() { DataSource = table.Rows };
        dataGridView.DataSource = bindingSource;
        _ = dataGridView.DataBindings.Add("Visible", table, nameof(VibrationTable.IsVisible));
        // Parent is the wrapper panel created in InitTables, so the wrapper is shown and hidden
        // together with its grid.
        Control? viewModelPanel = dataGridView.Parent;
#pragma warning disable S2583
        if (viewModelPanel != null)
        {
            _ = viewModelPanel.DataBindings.Add("Visible", table, nameof(VibrationTable.IsVisible));
        }
#pragma warning restore S2583

        // With AutoGenerateColumns off, only these three columns appear. Each is bound by name to
        // a DisplayText property of the row objects, and they share the width equally.
        _ = dataGridView.Columns.Add(CreateTextColumn("DisplayText0", Resources.DiagramView_Vibration));
        _ = dataGridView.Columns.Add(CreateTextColumn("DisplayText1", Resources.DiagramView_BindDataGridView_Accelerometer));
        _ = dataGridView.Columns.Add(CreateTextColumn("DisplayText2", Resources.DiagramView_BindDataGridView_Microphone));
    }

    private void InitTables()
    {
        // Clearing first keeps the Add calls below from throwing on a duplicate key if the tables
        // are ever built again.
        this.tables.Clear();

        void AddTable(VibrationType type, int row, int column)
        {
            Color headerColor = VibrationColors.GetVibrationColor(type);
            ColumnFilterGrid dataGridView = new()
            {
                Name = $"{type}DataGridView",
                AutoSize = true,
                RowHeadersVisible = false,
                AutoGenerateColumns = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                BorderStyle = BorderStyle.FixedSingle,
                EnableHeadersVisualStyles = false,
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single,
                ScrollBars = ScrollBars.None,
                TabIndex = 0,
                AllowUserToAddRows = false,
                AllowUserToResizeRows = false,
                AllowUserToResizeColumns = false,
                TabStop = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                Tag = type,
                Margin = System.Windows.Forms.Padding.Empty
            };
            dataGridView.SetCustomPaint(false);

            // Tag carries the vibration type, so one shared click handler can tell which table was
            // clicked.
            dataGridView.Click += this.VibrationTablesPanel_Click;

            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = headerColor;
            // Selection colors equal the normal colors, so selected cells look the same as
            // unselected ones.
            dataGridView.DefaultCellStyle.SelectionBackColor = dataGridView.DefaultCellStyle.BackColor;
            dataGridView.DefaultCellStyle.SelectionForeColor = dataGridView.DefaultCellStyle.ForeColor;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.tables.Add(type, dataGridView);

            Panel panel = new()
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Anchor = Is2DVibration(type) ? AnchorStyles.Top | AnchorStyles.Left : AnchorStyles.Top | AnchorStyles.Left,
            };
            dataGridView.SetDoubleBuffered();
            panel.Controls.Add(dataGridView);
            panel.SetDoubleBuffered();
            // Each panel spans 3 rows and 2 columns from its start cell. For example, a table at
            // row 4, column 1 covers rows 4 to 6 and columns 1 to 2 of the 7 by 5 grid.
            this.backgroundTableLayoutPanel?.Controls.Add(panel, column, row);
            this.backgroundTableLayoutPanel?.SetRowSpan(panel, 3);
            this.backgroundTableLayoutPanel?.SetColumnSpan(panel, 2);
        }

        // Arguments are the (row, column) start cell in the background layout.
        AddTable(VibrationType.AlternatorPully, 4, 1);
        AddTable(VibrationType.WheelVibration, 4, 1);
        AddTable(VibrationType.EngineSpeed, 0, 3);
        AddTable(VibrationType.FrontWheelVibration, 1, 1);
        AddTable(VibrationType.PropshaftVibration, 4, 3);
    }

    private void VibrationTablesPanel_Click(object? sender, EventArgs e)
    {
        // Only clicks on grids whose Tag holds a VibrationType open the detailed view.
        if (sender is DataGridView { Tag: VibrationType vibrationType })
        {
            this.ViewModel.ShowDetailedView(vibrationType);
        }
    }
}
