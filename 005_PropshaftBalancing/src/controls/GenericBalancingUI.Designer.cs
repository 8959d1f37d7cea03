namespace PropshaftBalancing.Controls
{
    partial class GenericBalancingUI
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel _layoutTable;
        private PolarGraphComponent _polarGraphDesired;
        private BalancingRunControl _balancingRun;
        private System.Windows.Forms.SplitContainer _splitMain;
        private System.Windows.Forms.Panel _panelBottom;
        private System.Windows.Forms.Panel _panelInner;
        private System.Windows.Forms.SplitContainer _splitBottom;
        private System.Windows.Forms.SplitContainer _splitTextAndSteps;
        private System.Windows.Forms.TextBox _txtTextBox;
        private System.Windows.Forms.SplitContainer _splitSignals;
        private VibrationStrobeSignalView _txtVibration;
        private FFTSignalView _txtFFT;
        private System.Windows.Forms.TableLayoutPanel _tblAnalyserUI;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private PolarGraphComponent _polarGraphDescribed;

        private void InitializeComponent()
        {
            BrivaVik.Controls.Grid vibrationGrid = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD vibrationRange = new BrivaVik.Ranges.RangeD();
            BrivaVik.Controls.Grid fftGrid = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD fftRange = new BrivaVik.Ranges.RangeD();
            this._layoutTable = new System.Windows.Forms.TableLayoutPanel();
            this._polarGraphDesired = new PolarGraphComponent();
            this._balancingRun = new BalancingRunControl();
            this._splitMain = new System.Windows.Forms.SplitContainer();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._panelBottom = new System.Windows.Forms.Panel();
            this._panelInner = new System.Windows.Forms.Panel();
            this._splitBottom = new System.Windows.Forms.SplitContainer();
            this._splitTextAndSteps = new System.Windows.Forms.SplitContainer();
            this._txtTextBox = new System.Windows.Forms.TextBox();
            this._tblAnalyserUI = new System.Windows.Forms.TableLayoutPanel();
            this._splitSignals = new System.Windows.Forms.SplitContainer();
            this._txtVibration = new VibrationStrobeSignalView();
            this._txtFFT = new FFTSignalView();
            this._polarGraphDescribed = new PolarGraphComponent();
            this._splitMain.Panel1.SuspendLayout();
            this._splitMain.Panel2.SuspendLayout();
            this._splitMain.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this._panelBottom.SuspendLayout();
            this._panelInner.SuspendLayout();
            this._splitBottom.Panel1.SuspendLayout();
            this._splitBottom.Panel2.SuspendLayout();
            this._splitBottom.SuspendLayout();
            this._splitTextAndSteps.Panel1.SuspendLayout();
            this._splitTextAndSteps.Panel2.SuspendLayout();
            this._splitTextAndSteps.SuspendLayout();
            this._splitSignals.Panel1.SuspendLayout();
            this._splitSignals.Panel2.SuspendLayout();
            this._splitSignals.SuspendLayout();
            this.SuspendLayout();
            // 
            // _layoutTable
            // 
            this._layoutTable.ColumnCount = 3;
            this._layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._layoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._layoutTable.Location = new System.Drawing.Point(0, 0);
            this._layoutTable.Name = nameof(_layoutTable);
            this._layoutTable.RowCount = 2;
            this._layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._layoutTable.Size = new System.Drawing.Size(200, 100);
            this._layoutTable.TabIndex = 0;
            // 
            // _polarGraphDesired
            // 
            this._polarGraphDesired.Dock = System.Windows.Forms.DockStyle.Fill;
            this._polarGraphDesired.Location = new System.Drawing.Point(3, 3);
            this._polarGraphDesired.Name = nameof(_polarGraphDesired);
            this._polarGraphDesired.Size = new System.Drawing.Size(294, 244);
            this._polarGraphDesired.TabIndex = 0;
            this._polarGraphDesired.Text = string.Empty;
            // 
            // _balancingRun
            // 
            this._balancingRun.CurrentRPM = 1;
            this._balancingRun.DesiredRPM = 1500;
            this._balancingRun.DesiredRPMRange = 100;
            this._balancingRun.Dock = System.Windows.Forms.DockStyle.Fill;
            this._balancingRun.Location = new System.Drawing.Point(603, 3);
            this._balancingRun.Name = nameof(_balancingRun);
            this._balancingRun.PercentageComplete = 0;
            this._balancingRun.RequiresStrobe = false;
            this._balancingRun.Size = new System.Drawing.Size(294, 244);
            this._balancingRun.StrobeSignalValid = false;
            this._balancingRun.TabIndex = 0;
            this._balancingRun.Text = string.Empty;
            this._balancingRun.VibrationSignalValid = false;
            // 
            // _splitMain
            // 
            this._splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitMain.Location = new System.Drawing.Point(0, 0);
            this._splitMain.Name = nameof(_splitMain);
            this._splitMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this._splitMain.Panel1.Controls.Add(this._tableLayoutPanel);
            this._splitMain.Panel2.Controls.Add(this._panelBottom);
            this._splitMain.Size = new System.Drawing.Size(900, 600);
            this._splitMain.SplitterDistance = 250;
            this._splitMain.TabIndex = 0;
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 3;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._tableLayoutPanel.Controls.Add(this._polarGraphDescribed, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._polarGraphDesired, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._balancingRun, 2, 0);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = nameof(_tableLayoutPanel);
            this._tableLayoutPanel.RowCount = 1;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(900, 250);
            this._tableLayoutPanel.TabIndex = 1;
            // 
            // _panelBottom
            // 
            this._panelBottom.Controls.Add(this._panelInner);
            this._panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelBottom.Location = new System.Drawing.Point(0, 0);
            this._panelBottom.Name = nameof(_panelBottom);
            this._panelBottom.Size = new System.Drawing.Size(900, 346);
            this._panelBottom.TabIndex = 2;
            // 
            // _panelInner
            // 
            this._panelInner.Controls.Add(this._splitBottom);
            this._panelInner.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelInner.Location = new System.Drawing.Point(0, 0);
            this._panelInner.Name = nameof(_panelInner);
            this._panelInner.Size = new System.Drawing.Size(900, 346);
            this._panelInner.TabIndex = 3;
            // 
            // _splitBottom
            // 
            this._splitBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitBottom.Location = new System.Drawing.Point(0, 0);
            this._splitBottom.Name = nameof(_splitBottom);
            this._splitBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this._splitBottom.Panel1.Controls.Add(this._splitTextAndSteps);
            this._splitBottom.Panel2.Controls.Add(this._splitSignals);
            this._splitBottom.Size = new System.Drawing.Size(900, 346);
            this._splitBottom.SplitterDistance = 170;
            this._splitBottom.TabIndex = 0;
            // 
            // _splitTextAndSteps
            // 
            this._splitTextAndSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitTextAndSteps.Location = new System.Drawing.Point(0, 0);
            this._splitTextAndSteps.Name = nameof(_splitTextAndSteps);
            this._splitTextAndSteps.Panel1.Controls.Add(this._txtTextBox);
            this._splitTextAndSteps.Panel2.Controls.Add(this._tblAnalyserUI);
            this._splitTextAndSteps.Size = new System.Drawing.Size(900, 170);
            this._splitTextAndSteps.SplitterDistance = 450;
            this._splitTextAndSteps.TabIndex = 0;
            // 
            // _txtTextBox
            // 
            this._txtTextBox.AcceptsReturn = true;
            this._txtTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._txtTextBox.Location = new System.Drawing.Point(0, 0);
            this._txtTextBox.Multiline = true;
            this._txtTextBox.Name = nameof(_txtTextBox);
            this._txtTextBox.ReadOnly = true;
            this._txtTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._txtTextBox.Size = new System.Drawing.Size(450, 170);
            this._txtTextBox.TabIndex = 2;
            // 
            // _tblAnalyserUI
            // 
            this._tblAnalyserUI.AutoSize = true;
            this._tblAnalyserUI.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tblAnalyserUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tblAnalyserUI.Location = new System.Drawing.Point(0, 0);
            this._tblAnalyserUI.Name = nameof(_tblAnalyserUI);
            this._tblAnalyserUI.RowCount = 1;
            this._tblAnalyserUI.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tblAnalyserUI.Size = new System.Drawing.Size(446, 170);
            this._tblAnalyserUI.TabIndex = 0;
            // 
            // _splitSignals
            // 
            this._splitSignals.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitSignals.Location = new System.Drawing.Point(0, 0);
            this._splitSignals.Name = nameof(_splitSignals);
            this._splitSignals.Panel1.Controls.Add(this._txtVibration);
            this._splitSignals.Panel2.Controls.Add(this._txtFFT);
            this._splitSignals.Size = new System.Drawing.Size(900, 172);
            this._splitSignals.SplitterDistance = 450;
            this._splitSignals.TabIndex = 0;
            // 
            // _txtVibration
            // 
            this._txtVibration.AutoScale = false;
            this._txtVibration.AutoScaleY = false;
            this._txtVibration.BackColor = System.Drawing.SystemColors.Window;
            this._txtVibration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._txtVibration.ChannelBackColor = System.Drawing.Color.White;
            this._txtVibration.ChannelCount = 4;
            this._txtVibration.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Stacked;
            this._txtVibration.Dock = System.Windows.Forms.DockStyle.Fill;
            vibrationGrid.Color = System.Drawing.Color.LightGray;
            vibrationGrid.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            vibrationGrid.Visible = true;
            this._txtVibration.Grid = vibrationGrid;
            this._txtVibration.GridVisible = true;
            this._txtVibration.Location = new System.Drawing.Point(0, 0);
            this._txtVibration.MasterYAxis = 0;
            this._txtVibration.MouseMode = BrivaVik.Controls.MouseModes.Zoom;
            this._txtVibration.MouseZooming = System.Windows.Forms.ScrollBars.Both;
            this._txtVibration.Name = nameof(_txtVibration);
            this._txtVibration.Padding = new System.Windows.Forms.Padding(5);
            vibrationRange.High = 1D;
            vibrationRange.Length = 1D;
            vibrationRange.Low = 0D;
            this._txtVibration.RangeX = vibrationRange;
            this._txtVibration.RequiresStrobe = true;
            this._txtVibration.ShowXAxis = true;
            this._txtVibration.ShowYAxis = true;
            this._txtVibration.Signal = null;
            this._txtVibration.Size = new System.Drawing.Size(450, 172);
            this._txtVibration.StrobeSignal = null;
            this._txtVibration.TabIndex = 0;
            this._txtVibration.VibrationSignal = null;
            this._txtVibration.XAxisColor = System.Drawing.SystemColors.ControlText;
            // 
            // _txtFFT
            // 
            this._txtFFT.AutoScale = false;
            this._txtFFT.AutoScaleY = false;
            this._txtFFT.BackColor = System.Drawing.SystemColors.Window;
            this._txtFFT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._txtFFT.ChannelBackColor = System.Drawing.Color.White;
            this._txtFFT.ChannelCount = 1;
            this._txtFFT.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Stacked;
            this._txtFFT.Dock = System.Windows.Forms.DockStyle.Fill;
            this._txtFFT.FFTSignal = null;
            fftGrid.Color = System.Drawing.Color.LightGray;
            fftGrid.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            fftGrid.Visible = true;
            this._txtFFT.Grid = fftGrid;
            this._txtFFT.GridVisible = true;
            this._txtFFT.Location = new System.Drawing.Point(0, 0);
            this._txtFFT.MasterYAxis = 0;
            this._txtFFT.MouseMode = BrivaVik.Controls.MouseModes.Zoom;
            this._txtFFT.MouseZooming = System.Windows.Forms.ScrollBars.Both;
            this._txtFFT.Name = nameof(_txtFFT);
            this._txtFFT.Padding = new System.Windows.Forms.Padding(5);
            fftRange.High = 1D;
            fftRange.Length = 1D;
            fftRange.Low = 0D;
            this._txtFFT.RangeX = fftRange;
            this._txtFFT.ShowXAxis = true;
            this._txtFFT.ShowYAxis = true;
            this._txtFFT.Signal = null;
            this._txtFFT.Size = new System.Drawing.Size(446, 172);
            this._txtFFT.TabIndex = 0;
            this._txtFFT.XAxisColor = System.Drawing.SystemColors.ControlText;
            // 
            // _polarGraphDescribed
            // 
            this._polarGraphDescribed.Dock = System.Windows.Forms.DockStyle.Fill;
            this._polarGraphDescribed.Location = new System.Drawing.Point(303, 3);
            this._polarGraphDescribed.Name = nameof(_polarGraphDescribed);
            this._polarGraphDescribed.Size = new System.Drawing.Size(294, 244);
            this._polarGraphDescribed.Text = string.Empty;
            // 
            // GenericBalancingUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._splitMain);
            this.Name = nameof(GenericBalancingUI);
            this.Size = new System.Drawing.Size(900, 600);
            this._splitMain.Panel1.ResumeLayout(false);
            this._splitMain.Panel2.ResumeLayout(false);
            this._splitMain.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._panelBottom.ResumeLayout(false);
            this._panelInner.ResumeLayout(false);
            this._splitBottom.Panel1.ResumeLayout(false);
            this._splitBottom.Panel2.ResumeLayout(false);
            this._splitBottom.ResumeLayout(false);
            this._splitTextAndSteps.Panel1.ResumeLayout(false);
            this._splitTextAndSteps.Panel1.PerformLayout();
            this._splitTextAndSteps.Panel2.ResumeLayout(false);
            this._splitTextAndSteps.Panel2.PerformLayout();
            this._splitTextAndSteps.ResumeLayout(false);
            this._splitSignals.Panel1.ResumeLayout(false);
            this._splitSignals.Panel2.ResumeLayout(false);
            this._splitSignals.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
