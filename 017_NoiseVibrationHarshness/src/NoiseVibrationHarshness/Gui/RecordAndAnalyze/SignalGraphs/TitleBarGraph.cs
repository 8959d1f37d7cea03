/*
 * Shows a table of vibration data in a bordered inner panel that floats centred on this overlay
 * panel, driven by a view model's PropertyChanged notifications. Each notification updates the
 * visibility, title, description, header colour or bound table. Layout is recomputed in
 * HandleViewModelChanges whenever the auto-sized grid or the description changes, and the inner
 * panel is re-centred whenever it or the overlay resizes. Clicking a data row opens a tooltip for
 * that row's vibration. Clicking the overlay or the lift button calls Deactivate on the view
 * model.
 */
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using NoiseVibrationHarshness.Vibrations;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;

internal sealed class VibrationTablePanel : Panel
{
    private readonly VibrationTableViewModel viewModel;
    private readonly int panelMargin;

    // buttons and table
    private readonly int numberTableLeftMargin = ConstantProvider.ith(108);
    /// <summary>
    /// Only adds to the inner panel's computed height; no control is positioned with it.
    /// </summary>
    private readonly int headersTopMargin = ConstantProvider.ith(27);
    /// <summary>
    /// Left inset of the description label, and also subtracted twice from the label's maximum
    /// width.
    /// </summary>
    private readonly int headersLeftMargin = ConstantProvider.ith(41);
    /// <summary>
    /// Vertical gap in pixels between the lift button's bottom and the description label.
    /// </summary>
    private readonly int descriptionTopMargin = 12;
    /// <summary>
    /// Vertical gap between the description label's bottom and the grid.
    /// </summary>
    private readonly int tableTopMargin = ConstantProvider.ith(193);

    // components
    private Button? buttonLift;
    private Image? buttonLiftImage;
    private ColumnFilterGrid? dataGridView;
    private Panel? componentsPanel;
    private Label? titleLabel;
    private Label? descriptionLabel;

    /// <summary>
    /// Vibration type the current layout was sized for. It is reset to null when the panel is
    /// hidden.
    /// </summary>
    private VibrationType? currentType;
    private bool wasDisposed = false;

    private readonly VibrationCustomToolTip dataGridHelpToolTip = new();

    /// <summary>
    /// The order matters: InitPanel creates componentsPanel, which the button reads for its colour
    /// and uses as its parent. InitializeTable then runs a layout pass that dereferences
    /// buttonLift, so the button must already exist.
    /// </summary>
    internal VibrationTablePanel(VibrationTableViewModel viewmodel)
    {
        viewModel = viewmodel;
        InitPanel();
        InitializeButtonLiftEventsAndComponents();
        InitializeTable();
        AddButtonEvents();
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            // Adds an extended window style taken from ConstantProvider to the window this panel
            // creates.
            cp.ExStyle |= ConstantProvider.ith(14);
            return cp;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Guards against a second Dispose call detaching handlers and disposing children again.
        if (!wasDisposed)
        {
            if (disposing)
            {
                // RemoveTableEvents and RemoveButtonLiftEvents also dispose the grid, the inner
                // panel and the lift button, not just unhook them.
                RemoveButtonEvents();
                RemoveTableEvents();
                RemoveButtonLiftEvents();
                dataGridHelpToolTip?.Dispose();
                buttonLiftImage?.Dispose();
                descriptionLabel?.Dispose();
                titleLabel?.Dispose();
            }

            wasDisposed = true;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// A click on the overlay itself, outside the inner panel, deactivates the view model just like
    /// the lift button does.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
        HandleButtonLiftClick();
    }

    protected override void OnResize(EventArgs eventargs)
    {
        HandleComponentsPanelResize();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        // On hide, clearing currentType means the next layout pass sizes the panel to its computed
        // width instead of keeping an earlier, wider one. The exception is when the view model
        // reports a null type, because null == null still counts as the same type.
        if (!Visible)
        {
            currentType = null;
            AutoResizeGridColumns();
            return;
        }

        HandleViewModelChanges();
        HandleComponentsPanelResize();
    }

    /// <summary>
    /// Left empty so the overlay's background is never erased or filled.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    /// <summary>
    /// Returns a transparent bitmap with two diagonals drawn as an X, inset by borderMargin from
    /// each edge. For example, a 14×14 image with margin 3 gets lines from (3,3) to (10,10) and
    /// from (10,3) to (3,10). The caller owns the image. If drawing throws, the bitmap is disposed
    /// before the exception is rethrown so it is not leaked.
    /// </summary>
    private static Image CreateLiftButtonImage(int width, int height, Color imageColor, float borderMargin, float lineWidth)
    {
        Image btnImage = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            using Graphics g = Graphics.FromImage(btnImage);
            g.SmoothingMode = SmoothingMode.None;

            using (var background = new SolidBrush(Color.FromArgb(0, 0, 0, 0)))
            {
                g.FillRectangle(background, 0, 0, width, height);
            }

            using var drawPen = new Pen(imageColor);
            drawPen.Width = lineWidth;

            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawLine(drawPen, borderMargin, borderMargin, width - 1 - borderMargin, height - 1 - borderMargin);
            g.DrawLine(drawPen, width - 1 - borderMargin, borderMargin, borderMargin, height - 1 - borderMargin);
        }
        catch (Exception)
        {
            btnImage.Dispose();
            throw;
        }

        return btnImage;
    }

    /// <summary>
    /// Computes where the control would sit if centred in its parent, without moving it; axes that
    /// are not requested keep the current coordinate. For example, a parent 501 wide and a control
    /// 300 wide give X = 201 / 2 = 100 by integer division. If there is no parent, the current
    /// location is returned unchanged.
    /// </summary>
    private static Point OffsetPositionToHorizontallyCenter(Control control, bool horizontally, bool vertically)
    {
        Point offsetLocation = control.Location;

        if (control.Parent != null)
        {
            if (horizontally)
            {
                offsetLocation.X = (control.Parent.Width - control.Width) / 2;
            }

            if (vertically)
            {
                offsetLocation.Y = (control.Parent.Height - control.Height) / 2;
            }
        }

        return offsetLocation;
    }

    private static void CenterControl(Control control, bool horizontally, bool vertically)
    {
        // Does nothing when neither axis is requested.
        if (horizontally || vertically)
        {
            Point offsetLocation = OffsetPositionToHorizontallyCenter(control, horizontally, vertically);
            control.Location = offsetLocation;
        }
    }

    private void AddButtonEvents()
    {
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void RemoveButtonEvents()
    {
        viewModel.PropertyChanged -= ViewModel_PropertyChanged;
    }

    private void RemoveTableEvents()
    {
        // Besides detaching handlers, this disposes the grid and the inner panel, so it must run
        // only during disposal.
        dataGridView!.SizeChanged -= DataGridView_SizeChanged;
        dataGridView!.ColumnAdded -= DataGridView_ColumnAdded;
        dataGridView!.CellClick -= DataGridView_CellClick;
        dataGridView!.CellMouseMove -= DataGridView_CellMouseMove;
        dataGridView!.MouseLeave -= DataGridView_MouseLeave;
        componentsPanel!.SizeChanged -= ComponentsPanel_SizeChanged;
        dataGridView!.Dispose();
        componentsPanel!.Dispose();
    }

    private void InitializeTable()
    {
        // Starting at size zero with AutoSize and no scroll bars lets the grid grow to fit its
        // rows and columns. Its SizeChanged event then drives the layout.
        dataGridView = new ColumnFilterGrid()
        {
            Parent = componentsPanel,
            Width = 0,
            Height = 0,
            AutoSize = true,
            RowHeadersVisible = false,
            AutoGenerateColumns = true,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            BorderStyle = BorderStyle.FixedSingle,
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single,
            EnableHeadersVisualStyles = false,
            ScrollBars = ScrollBars.None,
            ShowCellToolTips = false,
            AllowUserToAddRows = false,
            AllowUserToResizeRows = false,
            AllowUserToResizeColumns = false,
            ReadOnly = true
        };

        dataGridView.SetCustomPaint(false);
        dataGridView.SetKeepMinimumWidth(true);
        dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        // Setting the selection colours to the normal cell colours makes selected cells look
        // unselected.
        dataGridView.DefaultCellStyle.SelectionBackColor = dataGridView.DefaultCellStyle.BackColor;
        dataGridView.DefaultCellStyle.SelectionForeColor = dataGridView.DefaultCellStyle.ForeColor;

        AddTableEvents();
        // Runs a first layout pass so the inner panel gets a size before any data arrives.
        HandleViewModelChanges();
    }

    private void AddTableEvents()
    {
        dataGridView!.SizeChanged += DataGridView_SizeChanged;
        dataGridView!.ColumnAdded += DataGridView_ColumnAdded;
        dataGridView!.CellClick += DataGridView_CellClick;
        dataGridView!.CellMouseMove += DataGridView_CellMouseMove;
        dataGridView!.MouseLeave += DataGridView_MouseLeave;
        componentsPanel!.SizeChanged += ComponentsPanel_SizeChanged;
    }

    private void DataGridView_ColumnAdded(object? sender, DataGridViewColumnEventArgs e)
    {
        e.Column!.SortMode = DataGridViewColumnSortMode.NotSortable;
    }

    private void DataGridView_MouseLeave(object? sender, EventArgs e)
    {
        Cursor = Cursors.Default;
    }

    private void DataGridView_CellMouseMove(object? sender, DataGridViewCellMouseEventArgs e)
    {
        var rowIndex = e.RowIndex;
        // Header rows report a negative RowIndex, so only data rows show the help cursor.
        Cursor = rowIndex < 0 ? Cursors.Default : Cursors.Help;
    }

    private void DataGridView_CellClick(object? sender, DataGridViewCellEventArgs e)
    {
        Point position;
        if (sender is not Control control || e.RowIndex < 0)
        {
            return;
        }

        // The row index is used directly as an index into GetVibrations(), which assumes the list
        // has the same order and length as the bound table's rows.
        Vibration? vibration = viewModel?.DetailedTableData?.GetVibrations()[e.RowIndex];
        if (vibration == null)
        {
            return;
        }

        // The sender is the grid, so the tooltip opens in screen coordinates 5 pixels below the
        // grid's bottom edge, aligned with its left side.
        position = control.PointToScreen(new Point(0, 0));
        position.Offset(0, dataGridView!.Height + 5);
        dataGridHelpToolTip.Show(vibration, this, position, false);
    }

    private void InitPanel()
    {
        componentsPanel = new Panel()
        {
            BackColor = SystemColors.Window,
            BorderStyle = BorderStyle.FixedSingle,
            Width = 0,
            Height = 0
        };

        titleLabel = new Label()
        {
            AutoSize = true,
            Font = Velbebex.Common.Drawing.Fonts.StandardFont(ConstantProvider.itj(9), FontStyle.Bold)
        };
        componentsPanel.Controls.Add(titleLabel);

        descriptionLabel = new Label() { AutoSize = true, Font = Velbebex.Common.Drawing.Fonts.StandardFont(StandardFontSize.Normal) };
        componentsPanel.Controls.Add(descriptionLabel);

        // The labels are added before the inner panel is parented to the overlay. The lift button
        // and grid are parented to it later by the constructor.
        componentsPanel.Parent = this;
    }

    private void InitializeButtonLiftEventsAndComponents()
    {
        Color imageColor = Color.Black;
        Color buttonBackColor = componentsPanel!.BackColor;

        // The button is sized to its image, so its width and height come from the same two
        // ConstantProvider values.
        buttonLiftImage = CreateLiftButtonImage(ConstantProvider.ith(14), ConstantProvider.ith(14), imageColor, ConstantProvider.itj(36), ConstantProvider.itj(54));

        buttonLift = new Button()
        {
            Size = new Size(buttonLiftImage.Width, buttonLiftImage.Height),
            BackColor = buttonBackColor,
            FlatStyle = FlatStyle.Flat,
            Text = string.Empty,
            Image = buttonLiftImage,
            Parent = componentsPanel
        };

        // Using the panel colour for the border, pressed and hover states keeps the flat button
        // from changing colour when interacted with.
        buttonLift.FlatAppearance.BorderSize = 0;
        buttonLift.FlatAppearance.BorderColor = buttonBackColor;
        buttonLift.FlatAppearance.MouseDownBackColor = buttonBackColor;
        buttonLift.FlatAppearance.MouseOverBackColor = buttonBackColor;
        buttonLift.Click += ButtonLift_Click;
    }

    private void RemoveButtonLiftEvents()
    {
        buttonLift!.Click -= ButtonLift_Click;
        buttonLift.Dispose();
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Each property-name check is independent, so one notification can match at most one
        // branch.
        if (e.PropertyName == StringLookup.itb(48446))
        {
            Visible = viewModel.Visible;
            if (Visible)
            {
                // Focus is taken only when becoming visible.
                Focus();
            }
        }

        if (e.PropertyName == StringLookup.itb(48342))
        {
            HandleTableDataChanges();
        }

        if (e.PropertyName == StringLookup.itb(48153))
        {
            dataGridView!.ColumnHeadersDefaultCellStyle.BackColor = viewModel.VibrationTableColor;
        }

        if (e.PropertyName == StringLookup.itb(48958))
        {
            titleLabel!.Text = viewModel.VibrationTableHeader;
        }

        if (e.PropertyName == StringLookup.itb(48915))
        {
            descriptionLabel!.Text = viewModel.VibrationTableDescription;
            // A new description can change the label's wrapped height, so the layout is
            // recomputed.
            HandleViewModelChanges();
        }
    }

    private void HandleTableDataChanges()
    {
        VibrationDataSet? specialTableData = viewModel.DetailedTableData;

        DataTable? vibrationTableData = specialTableData?.GetDataTable();
        // When the view model has no data, the grid keeps its previous rows.
        if (vibrationTableData == null)
        {
            return;
        }

        // Clearing the source first makes the grid rebind and regenerate its columns even when the
        // same DataTable instance is assigned again.
        dataGridView!.DataSource = null;
        dataGridView!.DataSource = vibrationTableData;
    }

    private void DataGridView_SizeChanged(object? sender, EventArgs e)
    {
        // The grid auto-sizes to new data, so every size change triggers a fresh layout of the
        // inner panel.
        HandleViewModelChanges();
    }

    private void ButtonLift_Click(object? sender, EventArgs e)
    {
        HandleButtonLiftClick();
    }

    private void HandleButtonLiftClick()
    {
        viewModel.Deactivate();
    }

    /// <summary>
    /// Lowers every column's minimum width to 2 pixels, the smallest a DataGridView column accepts.
    /// The grid's keep-minimum-width setting is off during the loop and restored afterwards.
    /// </summary>
    private void AutoResizeGridColumns()
    {
        dataGridView!.SetKeepMinimumWidth(false);

        foreach (DataGridViewColumn gridColumn in dataGridView.Columns)
        {
            gridColumn.MinimumWidth = 2;
        }

        dataGridView!.SetKeepMinimumWidth(true);
    }

    private void HandleComponentsPanelResize()
    {
        CenterControl(componentsPanel!, horizontally: true, vertically: true);
    }

    private void ComponentsPanel_SizeChanged(object? sender, System.EventArgs e)
    {
        HandleComponentsPanelResize();
    }

    /// <summary>
    /// Recomputes the inner panel's size and then lays out the button, description, grid and title
    /// inside it. The grid must already have auto-sized, because its width and height feed the
    /// result.
    /// </summary>
    private void HandleViewModelChanges()
    {
        VibrationType? newVibrationType = viewModel.GetVibrationType();
        bool wasSameVibrationtype = currentType == newVibrationType;
        currentType = viewModel.GetVibrationType();

        int columnButtonLiftWidth = buttonLift!.Width + (panelMargin * 2);
        int tableWidth = dataGridView!.Width + (numberTableLeftMargin * 2) + (panelMargin * 2);

        // The width is the largest of the button column, the grid plus padding, and a fixed floor.
        // For example, if the grid column comes to 600 and the button column to 30, the width is
        // 600 unless the floor is larger.
        int componentsWidth = Math.Max(columnButtonLiftWidth, tableWidth);
        componentsWidth = Math.Max(componentsWidth, ConstantProvider.ith(456));

        // Capping the label's width makes the auto-sized description wrap inside the panel's inner
        // area. Its height is capped too.
        descriptionLabel!.MaximumSize = new Size(componentsWidth - (panelMargin * 2) - (headersLeftMargin * 2), ConstantProvider.ith(418));

        // The height stacks every vertical element: button, description with its top gap, grid
        // with its top gap, and margins.
        int componentsHeight = buttonLift.Height + dataGridView.Height + (panelMargin * 2) + headersTopMargin + tableTopMargin
            + descriptionLabel.Height + descriptionTopMargin;

        // While the vibration type is unchanged, the panel may grow wider but never shrinks, which
        // avoids jitter as the grid resizes. A new type resets it to the computed width.
        if (wasSameVibrationtype)
        {
            componentsPanel!.Size = new Size(
                Math.Max(componentsWidth, componentsPanel.Size.Width),
                componentsHeight
                );
        }
        else
        {
            componentsPanel!.Size = new Size(componentsWidth, componentsHeight);
        }

        // The button sits at the top, aligned from the panel's right edge and shifted by a fixed
        // constant.
        Point locationButtonLift = new(componentsPanel.Width - panelMargin - buttonLift.Width + ConstantProvider.ith(505), panelMargin);
        buttonLift.Location = locationButtonLift;

        Point descriptionTextPosition = new(panelMargin + headersLeftMargin, buttonLift.Bottom + descriptionTopMargin);
        descriptionLabel.Location = descriptionTextPosition;

        Point dataGridViewLocation;

        // The grid is centred horizontally within the inner panel and placed below the
        // description.
        dataGridViewLocation = OffsetPositionToHorizontallyCenter(dataGridView, true, false);
        dataGridViewLocation.Y = descriptionLabel.Bottom + tableTopMargin;
        dataGridView.Location = dataGridViewLocation;

        int headerOffset = ConstantProvider.ith(6);
        // The title sits at the panel's top, starting a fixed offset to the left of the
        // description text.
        Point headerTextPosition = new(descriptionTextPosition.X - headerOffset, 0);
        titleLabel!.Location = headerTextPosition;
    }
}
