/*
 * A modal dialog that shows up to four signals in stacked views and lets the user choose one. The
 * constructor collapses the rows that have no signal and gives each remaining view its signal in
 * array order. A click on a view sets selectedIndex and recolours the views through
 * UpdateSigViews. A double-click does the same and then presses OK. After the dialog closes, the
 * caller reads the choice from SelectedSignal, which maps selectedIndex back into the array.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common;
using System.Drawing;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using Velbebex.Common;
using HellCat.Properties;
using System.ComponentModel;

namespace MelnoZa
{
    public class SelectSignal : Form
    {
        private readonly BrivaVik.Signals.Signal[] signals;
        /// <summary>
        /// Starts at 0, so the first view is highlighted and counts as the choice before any click.
        /// </summary>
        private int selectedIndex;
        private System.ComponentModel.IContainer components = null;

        private Label lblTitle;
        private Button btnOK;
        private Button btnCancel;
        private TableLayoutPanel tlpMain;
        private TableLayoutPanel tlpSigAll;
        private SimpleSignalView sigAll;
        private SimpleSignalView sigAll2;
        private SimpleSignalView sigRiseCh1;
        private SimpleSignalView sigRiseCh2;

        /// <summary>
        /// 初始化对象
        /// </summary>
        public SelectSignal(BrivaVik.Signals.Signal[] signals)
        {
            InitializeComponent();
            this.signals = signals;
            this.Icon = AppResources.GetIcon(StringResources.GetString(33522));
            // Layout is suspended while row styles change, so the panel lays out once when it
            // resumes.
            this.tlpSigAll.SuspendLayout();

            this.sigAll.Click += this.sigAll_Click;
            this.sigAll2.Click += this.sigAll2_Click;
            this.sigRiseCh1.Click += this.sigRiseCh1_Click;
            this.sigRiseCh2.Click += this.sigRiseCh2_Click;
            this.sigAll.DoubleClick += this.sigAll_DoubleClick;
            this.sigAll2.DoubleClick += this.sigAll2_DoubleClick;
            this.sigRiseCh1.DoubleClick += this.sigRiseCh1_DoubleClick;
            this.sigRiseCh2.DoubleClick += this.sigRiseCh2_DoubleClick;

            // Rows are collapsed from the bottom up. With 2 signals, rows 3 and 2 become absolute
            // rows of height 0, and the two remaining 25% rows share the space. Row 0 is never
            // collapsed, even for an empty array.
            if (signals.Length < 4)
            {
                this.tlpSigAll.RowStyles[3].SizeType = SizeType.Absolute;
                this.tlpSigAll.RowStyles[3].Height = 0f;
                if (signals.Length < 3)
                {
                    this.tlpSigAll.RowStyles[2].SizeType = SizeType.Absolute;
                    this.tlpSigAll.RowStyles[2].Height = 0f;
                    if (signals.Length < 2)
                    {
                        this.tlpSigAll.RowStyles[1].SizeType = SizeType.Absolute;
                        this.tlpSigAll.RowStyles[1].Height = 0f;
                    }
                }
            }
            this.tlpSigAll.ResumeLayout(false);
            this.tlpSigAll.PerformLayout();

            // Views past the array length get no signal and keep the 0 to 1 ranges set in
            // InitializeComponent.
            if (signals.Length != 0)
            {
                this.sigAll.AutoScaleX = true;
                this.sigAll.AutoScaleY = true;
                this.sigAll.Signal = signals[0];
                if (signals.Length > 1)
                {
                    this.sigAll2.AutoScaleX = true;
                    this.sigAll2.AutoScaleY = true;
                    this.sigAll2.Signal = signals[1];
                    if (signals.Length > 2)
                    {
                        this.sigRiseCh1.AutoScaleX = true;
                        this.sigRiseCh1.AutoScaleY = true;
                        this.sigRiseCh1.Signal = signals[2];
                        if (signals.Length > 3)
                        {
                            this.sigRiseCh2.AutoScaleX = true;
                            this.sigRiseCh2.AutoScaleY = true;
                            this.sigRiseCh2.Signal = signals[3];
                        }
                    }
                }
            }
            this.UpdateSigViews();
        }
        /// <summary>
        /// The array constructor runs first; only the title text is replaced afterwards.
        /// </summary>
        public SelectSignal(BrivaVik.Signals.Signal[] signals, string message) : 
                this(signals)
        {
            this.lblTitle.Text = message;
        }

        public BrivaVik.Signals.Signal SelectedSignal
        {
            // Returns null when the index has no signal behind it. For example, with an empty
            // array selectedIndex stays 0, and 0 >= 0 gives null.
            get
            {
                if (this.signals == null || this.selectedIndex >= this.signals.Length)
                {
                    return null;
                }
                return this.signals[this.selectedIndex];
            }
        }

        /// <summary>
        /// The view at selectedIndex is drawn in blue and all others in black. Invalidate makes
        /// each view repaint with its new colour.
        /// </summary>
        protected void UpdateSigViews()
        {
            int allSelected;
            // XOR with 0 leaves the value unchanged, so this is true only for index 0.
            if ((this.selectedIndex ^ 0) == 0)
            {
                allSelected = 1;
            }
            else
            {
                allSelected = 0;
            }
            this.sigAll.ForeColor = ((allSelected != 0) ? Color.Blue : Color.Black);
            this.sigAll.Invalidate();

            this.sigAll2.ForeColor = ((this.selectedIndex == 1) ? Color.Blue : Color.Black);
            this.sigAll2.Invalidate();

            this.sigRiseCh1.ForeColor = ((this.selectedIndex == 2) ? Color.Blue : Color.Black);
            this.sigRiseCh1.Invalidate();

            this.sigRiseCh2.ForeColor = ((this.selectedIndex == 3) ? Color.Blue : Color.Black);
            this.sigRiseCh2.Invalidate();

        }

        private void sigAll_Click(object sender, EventArgs e)
        {
            this.selectedIndex = 0;
            this.UpdateSigViews();
        }

        private void sigAll2_Click(object sender, EventArgs e)
        {
            this.selectedIndex = 1;
            this.UpdateSigViews();
        }

        private void sigRiseCh1_Click(object sender, EventArgs e)
        {
            this.selectedIndex = 2;
            this.UpdateSigViews();
        }

        private void sigRiseCh2_Click(object sender, EventArgs e)
        {
            this.selectedIndex = 3;
            this.UpdateSigViews();
        }

        /// <summary>
        /// btnOK has DialogResult.OK, so PerformClick closes a modally shown dialog with OK after
        /// the selection is set.
        /// </summary>
        private void sigAll_DoubleClick(object sender, EventArgs e)
        {
            this.selectedIndex = 0;
            this.UpdateSigViews();
            this.btnOK.PerformClick();
        }

        private void sigAll2_DoubleClick(object sender, EventArgs e)
        {
            this.selectedIndex = 1;
            this.UpdateSigViews();
            this.btnOK.PerformClick();
        }

        private void sigRiseCh1_DoubleClick(object sender, EventArgs e)
        {
            this.selectedIndex = 2;
            this.UpdateSigViews();
            this.btnOK.PerformClick();
        }

        private void sigRiseCh2_DoubleClick(object sender, EventArgs e)
        {
            this.selectedIndex = 3;
            this.UpdateSigViews();
            this.btnOK.PerformClick();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The main panel has four rows: the title, the signal panel at 100%, a 6-pixel spacer and
        /// a 29-pixel button row. The signal panel's four row styles are added in order 0 to 3,
        /// which is the indexing the constructor relies on when it collapses rows. btnCancel is the
        /// form's CancelButton, so Escape closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            RangeD rangeD1 = new RangeD();
            RangeD rangeD2 = new RangeD();
            RangeD rangeD3 = new RangeD();
            RangeD rangeD4 = new RangeD();
            RangeD rangeD5 = new RangeD();
            RangeD rangeD6 = new RangeD();
            RangeD rangeD7 = new RangeD();
            RangeD rangeD8 = new RangeD();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectSignal));
            this.lblTitle = new Label();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.tlpMain = new TableLayoutPanel();
            this.tlpSigAll = new TableLayoutPanel();
            this.sigAll = new SimpleSignalView();
            this.sigAll2 = new SimpleSignalView();
            this.sigRiseCh1 = new SimpleSignalView();
            this.sigRiseCh2 = new SimpleSignalView();
            this.tlpMain.SuspendLayout();
            this.tlpSigAll.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lblTitle.AutoSize = true;
            this.tlpMain.SetColumnSpan(this.lblTitle, 2);
            this.lblTitle.Location = new Point(3, 0);
            this.lblTitle.Name = StringResources.GetString(36047);
            this.lblTitle.Size = new Size(354, 13);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = StringResources.GetString(36058);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(282, 410);
            this.btnCancel.Name = StringResources.GetString(33706);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = Resources.LocalizedString014();
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(196, 410);
            this.btnOK.Name = StringResources.GetString(33721);
            this.btnOK.Size = new Size(80, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = Resources.LocalizedString051();
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // tlpMain
            // 
            this.tlpMain.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 81F));
            this.tlpMain.Controls.Add(this.btnOK, 0, 3);
            this.tlpMain.Controls.Add(this.btnCancel, 1, 3);
            this.tlpMain.Controls.Add(this.lblTitle, 0, 0);
            this.tlpMain.Controls.Add(this.tlpSigAll, 0, 1);
            this.tlpMain.Location = new Point(12, 12);
            this.tlpMain.Name = StringResources.GetString(35922);
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new RowStyle());
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 6F));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tlpMain.Size = new Size(360, 436);
            this.tlpMain.TabIndex = 4;
            // 
            // tlpSigAll
            // 
            this.tlpSigAll.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.tlpSigAll.ColumnCount = 1;
            this.tlpMain.SetColumnSpan(this.tlpSigAll, 2);
            this.tlpSigAll.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpSigAll.Controls.Add(this.sigAll, 0, 0);
            this.tlpSigAll.Controls.Add(this.sigAll2, 0, 1);
            this.tlpSigAll.Controls.Add(this.sigRiseCh1, 0, 2);
            this.tlpSigAll.Controls.Add(this.sigRiseCh2, 0, 3);
            this.tlpSigAll.Location = new Point(3, 16);
            this.tlpSigAll.Name = StringResources.GetString(35959);
            this.tlpSigAll.RowCount = 4;
            this.tlpSigAll.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tlpSigAll.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tlpSigAll.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tlpSigAll.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tlpSigAll.Size = new Size(354, 382);
            this.tlpSigAll.TabIndex = 4;
            // 
            // sigAll
            // 
            this.sigAll.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.sigAll.BackColor = Color.White;
            this.sigAll.BorderStyle = BorderStyle.FixedSingle;
            this.sigAll.Location = new Point(3, 3);
            this.sigAll.MouseZooming = ScrollBars.None;
            this.sigAll.Name = StringResources.GetString(35997);
            rangeD1.High = 1.0;
            rangeD1.Length = 1.0;
            rangeD1.Low = 0.0;
            this.sigAll.RangeX = rangeD1;
            rangeD2.High = 1.0;
            rangeD2.Length = 1.0;
            rangeD2.Low = 0.0;
            this.sigAll.RangeY = rangeD2;
            this.sigAll.Size = new Size(348, 89);
            this.sigAll.TabIndex = 0;
            this.sigAll.Text = StringResources.GetString(35904);
            // 
            // sigAll2
            // 
            this.sigAll2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.sigAll2.BackColor = Color.White;
            this.sigAll2.BorderStyle = BorderStyle.FixedSingle;
            this.sigAll2.Location = new Point(3, 98);
            this.sigAll2.MouseZooming = ScrollBars.None;
            this.sigAll2.Name = StringResources.GetString(36085);
            rangeD3.High = 1.0;
            rangeD3.Length = 1.0;
            rangeD3.Low = 0.0;
            this.sigAll2.RangeX = rangeD3;
            rangeD4.High = 1.0;
            rangeD4.Length = 1.0;
            rangeD4.Low = 0.0;
            this.sigAll2.RangeY = rangeD4;
            this.sigAll2.Size = new Size(348, 89);
            this.sigAll2.TabIndex = 1;
            this.sigAll2.Text = StringResources.GetString(33688);
            // 
            // sigRiseCh1
            // 
            this.sigRiseCh1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.sigRiseCh1.BackColor = Color.White;
            this.sigRiseCh1.BorderStyle = BorderStyle.FixedSingle;
            this.sigRiseCh1.Location = new Point(3, 194);
            this.sigRiseCh1.MouseZooming = ScrollBars.None;
            this.sigRiseCh1.Name = StringResources.GetString(35986);
            rangeD5.High = 1.0;
            rangeD5.Length = 1.0;
            rangeD5.Low = 0.0;
            this.sigRiseCh1.RangeX = rangeD5;
            rangeD6.High = 1.0;
            rangeD6.Length = 1.0;
            rangeD6.Low = 0.0;
            this.sigRiseCh1.RangeY = rangeD6;
            this.sigRiseCh1.Size = new Size(348, 89);
            this.sigRiseCh1.TabIndex = 2;
            this.sigRiseCh1.Text = StringResources.GetString(35901);
            // 
            // sigRiseCh2
            // 
            this.sigRiseCh2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.sigRiseCh2.BackColor = Color.White;
            this.sigRiseCh2.BorderStyle = BorderStyle.FixedSingle;
            this.sigRiseCh2.Location = new Point(3, 289);
            this.sigRiseCh2.MouseZooming = ScrollBars.None;
            this.sigRiseCh2.Name = StringResources.GetString(35979);
            rangeD7.High = 1.0;
            rangeD7.Length = 1.0;
            rangeD7.Low = 0.0;
            this.sigRiseCh2.RangeX = rangeD7;
            rangeD8.High = 1.0;
            rangeD8.Length = 1.0;
            rangeD8.Low = 0.0;
            this.sigRiseCh2.RangeY = rangeD8;
            this.sigRiseCh2.Size = new Size(348, 90);
            this.sigRiseCh2.TabIndex = 3;
            this.sigRiseCh2.Text = StringResources.GetString(36067);
            // 
            // SelectSignal
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 460);
            this.Controls.Add(this.tlpMain);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = StringResources.GetString(36092);
            this.Text = Resources.LocalizedString064();
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpSigAll.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
