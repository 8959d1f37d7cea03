/*
 * A dialog that shows a user-entered VIN beside one acquired from the vehicle and records which
 * one the user picks. The two-argument constructor chains to the parameterless one. That
 * constructor builds the controls, defaults the choice to the entered VIN and fills every label
 * from resources. Only after that are the two VIN labels overwritten. Each button's Click handler
 * sets UseAcquiredVin and closes the form, so the choice is available once the form has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// A form to account for there being differences in the VIN numbers found between what the user has entered on the 
    /// vehicle details form and what the OBD module has acquired via the vehicle communication interface. 
    /// </summary>
    public class VehicleDetailsOptionsForm : Form
    {
        /// <summary>
        /// Backing field for UseAcquiredVin; stays false unless the gathered-VIN button is clicked.
        /// </summary>
        private bool useAcquiredVin;
        private IContainer components;
        private Button b_UseEnteredVin;
        private Button b_UseGatheredVin;
        private Label l_UserEnteredVinDesc;
        private Label l_UserEnteredVin;
        private Label l_AcquiredVinDesc;
        private Label l_AcquiredVin;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label l_VinWarning;

        /// <summary>
        /// A boolean result that indicates whether the acquired VIN or the manually-entered VIN was used by the user;
        /// <code>true</code> if the acquired VIN is used or <code>false</code> if the manually-entered VIN is used
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseAcquiredVin
        {
            get
            {
                return useAcquiredVin;
            }

            // Private, so only the constructor and the button handlers decide the result.
            private set
            {
                useAcquiredVin = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsOptionsForm"/> class.
        /// </summary>
        public VehicleDetailsOptionsForm()
        {
            InitializeComponent();

            // Explicit default: the entered VIN is assumed until a button says otherwise.
            this.UseAcquiredVin = false;
            LoadText();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsOptionsForm"/> class.
        /// </summary>
        /// <param name="enteredVin"> A string representing a VIN number entered manually by the user.</param>
        /// <param name="gatheredVin"> A string representing a VIN number gathered from the vehicle OBD module via the VCI.</param>
        public VehicleDetailsOptionsForm(string enteredVin, string gatheredVin) : this()
        {
            // Runs after LoadText, so these VINs replace the resource text in both labels.
            this.l_UserEnteredVin.Text = enteredVin;
            this.l_AcquiredVin.Text = gatheredVin;
        }

        private void LoadText()
        {
            this.l_UserEnteredVin.Text = Properties.Resources.VehicleDetailsOptionsForm_UserEnteredVin;
            this.l_VinWarning.Text = Properties.Resources.VehicleDetailsOptionsForm_AChangeInTheVinHasBeenDetected;
            // Chained assignment gives both the form caption and l_UserEnteredVin the title text,
            // replacing the value set two lines above.
            this.Text = this.l_UserEnteredVin.Text = Properties.Resources.VehicleDetailsOptionsForm_Title;
            this.b_UseEnteredVin.Text = Properties.Resources.VehicleDetailsOptionsForm_UseEnteredVin;
            this.l_AcquiredVinDesc.Text = Properties.Resources.VehicleDetailsOptionsForm_AcquiredObdVin;
            this.l_AcquiredVin.Text = Properties.Resources.VehicleDetailsOptionsForm_ObdGatheredVin;
            this.b_UseGatheredVin.Text = Properties.Resources.VehicleDetailsOptionsForm_UseGatheredVin;
            this.l_UserEnteredVinDesc.Text = Properties.Resources.VehicleDetailsOptionsForm_CurrentVin;
        }

        private void UseAcquiredVin_Click(object? sender, EventArgs e)
        {
            // Wired to b_UseGatheredVin, which is first in tab order with TabIndex 0.
            this.UseAcquiredVin = true;
            this.Close();
        }

        private void UseEnteredVin_Click(object? sender, EventArgs e)
        {
            // Closing the window any other way leaves the false value set in the constructor.
            this.UseAcquiredVin = false;
            this.Close();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"> true if managed resources should be disposed;
        /// otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so this check keeps disposal from
                // throwing on null.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            b_UseEnteredVin = new Button();
            b_UseGatheredVin = new Button();
            l_UserEnteredVinDesc = new Label();
            l_UserEnteredVin = new Label();
            l_AcquiredVinDesc = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            l_VinWarning = new Label();
            l_AcquiredVin = new Label();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // b_UseEnteredVin
            // 
            b_UseEnteredVin.AutoSize = true;
            b_UseEnteredVin.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            b_UseEnteredVin.Location = new Point(54, 74);
            b_UseEnteredVin.Margin = new Padding(4);
            b_UseEnteredVin.Name = "b_UseEnteredVin";
            b_UseEnteredVin.Size = new Size(439, 169);
            b_UseEnteredVin.TabIndex = 1;
            b_UseEnteredVin.Text = "b_UseEnteredVin";
            b_UseEnteredVin.UseVisualStyleBackColor = true;
            b_UseEnteredVin.Click += UseEnteredVin_Click;
            // 
            // b_UseGatheredVin
            // 
            b_UseGatheredVin.AutoSize = true;
            b_UseGatheredVin.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            b_UseGatheredVin.Location = new Point(210, 74);
            b_UseGatheredVin.Margin = new Padding(4);
            b_UseGatheredVin.Name = "b_UseGatheredVin";
            b_UseGatheredVin.Size = new Size(436, 169);
            b_UseGatheredVin.TabIndex = 0;
            b_UseGatheredVin.Text = "b_UseGatheredVin";
            b_UseGatheredVin.UseVisualStyleBackColor = true;
            b_UseGatheredVin.Click += UseAcquiredVin_Click;
            // 
            // l_UserEnteredVinDesc
            // 
            l_UserEnteredVinDesc.AutoSize = true;
            l_UserEnteredVinDesc.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            l_UserEnteredVinDesc.Location = new Point(54, 4);
            l_UserEnteredVinDesc.Margin = new Padding(4, 0, 4, 0);
            l_UserEnteredVinDesc.Name = "l_UserEnteredVinDesc";
            l_UserEnteredVinDesc.Size = new Size(206, 22);
            l_UserEnteredVinDesc.TabIndex = 4;
            l_UserEnteredVinDesc.Text = "l_UserEnteredVinDesc";
            // 
            // l_UserEnteredVin
            // 
            l_UserEnteredVin.AutoSize = true;
            l_UserEnteredVin.Location = new Point(54, 158);
            l_UserEnteredVin.Margin = new Padding(4, 0, 4, 0);
            l_UserEnteredVin.Name = "l_UserEnteredVin";
            l_UserEnteredVin.Size = new Size(321, 41);
            l_UserEnteredVin.TabIndex = 2;
            l_UserEnteredVin.Text = "l_UserEnteredVin";
            // 
            // l_AcquiredVinDesc
            // 
            l_AcquiredVinDesc.AutoSize = true;
            l_AcquiredVinDesc.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            l_AcquiredVinDesc.Location = new Point(210, 4);
            l_AcquiredVinDesc.Margin = new Padding(4, 0, 4, 0);
            l_AcquiredVinDesc.Name = "l_AcquiredVinDesc";
            l_AcquiredVinDesc.Size = new Size(292, 22);
            l_AcquiredVinDesc.TabIndex = 5;
            l_AcquiredVinDesc.Text = "l_AcquiredVinDesc";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(b_UseEnteredVin, 0, 2);
            tableLayoutPanel1.Controls.Add(b_UseGatheredVin, 1, 2);
            tableLayoutPanel1.Controls.Add(l_UserEnteredVinDesc, 0, 0);
            tableLayoutPanel1.Controls.Add(l_UserEnteredVin, 0, 1);
            tableLayoutPanel1.Controls.Add(l_AcquiredVinDesc, 1, 0);
            tableLayoutPanel1.Controls.Add(l_AcquiredVin, 1, 1);
            tableLayoutPanel1.Location = new Point(54, 450);
            tableLayoutPanel1.Margin = new Padding(4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new Padding(4);
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(189, 252);
            tableLayoutPanel1.TabIndex = 13;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.AutoSize = true;
            tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.Controls.Add(tableLayoutPanel1, 0, 1);
            tableLayoutPanel3.Controls.Add(l_VinWarning, 0, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(0, 0);
            tableLayoutPanel3.Margin = new Padding(4);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.Padding = new Padding(4);
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.Size = new Size(189, 451);
            tableLayoutPanel3.TabIndex = 53;
            // 
            // l_VinWarning
            // 
            l_VinWarning.Dock = DockStyle.Fill;
            l_VinWarning.Location = new Point(54, 54);
            l_VinWarning.Margin = new Padding(4);
            l_VinWarning.Name = "l_VinWarning";
            l_VinWarning.Padding = new Padding(4);
            l_VinWarning.Size = new Size(452, 296);
            l_VinWarning.TabIndex = 53;
            l_VinWarning.Text = "l_VinWarning";
            // 
            // l_AcquiredVin
            // 
            l_AcquiredVin.AutoSize = true;
            l_AcquiredVin.Location = new Point(210, 158);
            l_AcquiredVin.Margin = new Padding(4, 0, 4, 0);
            l_AcquiredVin.Name = "l_AcquiredVin";
            l_AcquiredVin.Size = new Size(321, 41);
            l_AcquiredVin.TabIndex = 3;
            l_AcquiredVin.Text = "l_AcquiredVin";
            // 
            // VehicleDetailsOptionsForm
            // 
            this.AutoScaleDimensions = new SizeF(11F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(189, 451);
            this.Controls.Add(tableLayoutPanel3);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VehicleDetailsOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "VehicleDetailsOptionsForm";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
