/*
 * Dialog for editing a vehicle's make, model, year, identifier and notes, all exposed to callers
 * as properties. The chosen make and model live in two fields: the property setters push them into
 * the linked combo boxes, and the combo selection handlers write them back. The VehicleMake setter
 * keeps make and model consistent and defaults to the make's first model. A label describing the
 * identifier is shown, hidden or reworded whenever the identifier text or either OBD identifier
 * changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Common;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa
{
    public partial class DetailsForm : Form
    {
        /// <summary>
        /// Mirrors the make combo; VehicleMake reports the selected model's make instead whenever a
        /// model is set.
        /// </summary>
        private Make selectedMake;
        private Model selectedModel;
        private string vehicleIdFromCurrentlyAttachedObd;
        private string vehicleIdFromPreviouslyAttachedObd;
        private IContainer components;
        private TableLayoutPanel tblMakeDetails;
        private FlowLayoutPanel pnlFormButtons;
        private Button btnCancel;
        private Button btnOk;
        private GroupBox gbDetails;
        private GroupBox gbOther;
        private TableLayoutPanel tblDetails;
        private Label lblMake;
        private TextBox txtNotes;
        private Label lblModel;
        private Label lblVehicleType;
        private VehicleMakeComboBox cbxMakes;
        private VehicleModelComboBox cbxModels;
        private TextBox txtVehicleTypeCode;
        private Label lblVehicleYear;
        private NumericUpDown numVehicleYear;
        private Label lblVehicleTypeDescription;

        public DetailsForm()
        {
            this.InitializeComponent();
            // Needs the combo boxes that InitializeComponent creates, so it must come after that
            // call.
            cbxMakes.ModelComboBox = cbxModels;
            this.Icon = AppResources.GetIcon(StringResources.GetString(38377));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Make VehicleMake
        {
            get
            {
                return (this.selectedModel == null) ? this.selectedMake : this.selectedModel.Make;
            }
            set
            {
                selectedMake = value;
                if (selectedMake == null)
                {
                    selectedModel = null;
                }
                else if (selectedModel == null || !ReferenceEquals(selectedMake, selectedModel.Make))
                {
                    selectedModel = selectedMake.Models.Count > 0 ? selectedMake.Models.ToArray()[0] : null;
                }
                cbxMakes.SelectedMake = selectedMake;
                cbxModels.SelectedModel = selectedModel;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Model VehicleModel
        {
            get
            {
                return selectedModel;
            }
            set
            {
                // selectedModel is not written here; cbxModels_SelectedIndexChanged sets it when
                // the combo selection changes. A null value clears the model selection but leaves
                // both make settings as they are.
                Model model = value;
                if (model != null)
                {
                    cbxModels.Make = cbxMakes.SelectedMake = model.Make;
                }
                cbxModels.SelectedModel = model;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleYear
        {
            get
            {
                // Blank spinner text means no year was entered, giving null; otherwise the value
                // is formatted in the current culture, so 2004 becomes "2004".
                if (!string.IsNullOrWhiteSpace(numVehicleYear.Text))
                {
                    return numVehicleYear.Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                return null;
            }
            set
            {
                decimal year;
                // Null or unparsable text, parsed with the current culture, falls back to the
                // current year. A year outside the spinner's Minimum to Maximum range (Maximum is
                // 2030) is dropped and the old value stays, so "2035" changes nothing.
                if (!decimal.TryParse(value, out year))
                {
                    year = (decimal)DateTime.Now.Year;
                }
                if (year <= numVehicleYear.Maximum && numVehicleYear.Minimum <= year)
                {
                    numVehicleYear.Value = year;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleId
        {
            get
            {
                return txtVehicleTypeCode.Text;
            }
            set
            {
                txtVehicleTypeCode.Text = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleIdFromCurrentlyAttachedObd
        {
            get
            {
                return vehicleIdFromCurrentlyAttachedObd;
            }
            set
            {
                vehicleIdFromCurrentlyAttachedObd = value;
                // Either OBD identifier can change which description applies, so the label is
                // refreshed on each set.
                this.UpdateVehicleTypeDescription();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleIdFromPreviouslyAttachedObd
        {
            get
            {
                return vehicleIdFromPreviouslyAttachedObd;
            }
            set
            {
                vehicleIdFromPreviouslyAttachedObd = value;
                this.UpdateVehicleTypeDescription();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Notes
        {
            get
            {
                return txtNotes.Text;
            }
            set
            {
                txtNotes.Text = value;
            }
        }

        override protected void OnShown(EventArgs e)
        {
            if (selectedModel != null)
            {
                // Copied to a local before RefreshMakes so the model reapplied afterwards is the
                // one held on entry, whatever the selection handlers write during the refresh.
                Model model = selectedModel;
                cbxMakes.RefreshMakes();
                VehicleModel = model;
            }
            this.UpdateVehicleTypeDescription();
            // Selecting the whole make text lets typing replace it at once. Focus is set only
            // after base.OnShown has run.
            cbxMakes.SelectionStart = 0;
            cbxMakes.SelectionLength = cbxMakes.Text.Length;
            base.OnShown(e);
            cbxMakes.Focus();
        }

        override protected void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview is on, so the form receives F1 before the focused control does. Marking
            // the key handled keeps the control from acting on it too.
            if (e.KeyCode == Keys.F1)
            {
                e.Handled = true;
                HellCatHelp.ShowHelp(this, "Troubleshooting_EditingVehicleInformation.htm");
            }
            base.OnKeyDown(e);
        }

        private void cbxMakes_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedMake = cbxMakes.SelectedMake;
        }

        private void cbxModels_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedModel = cbxModels.SelectedModel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        private void UpdateVehicleTypeDescription()
        {
            string vehicleId = VehicleId;
            // A null, empty or all-whitespace identifier hides the description label entirely.
            var anonymous = string.IsNullOrWhiteSpace(vehicleId) || vehicleId.Trim().Length == 0;
            lblVehicleTypeDescription.Visible = !anonymous;
            if (!anonymous)
            {
                lblVehicleTypeDescription.Text = VehicleIdCameFromObd ? Properties.Resources.LocalizedString079() : Properties.Resources.LocalizedString078();
            }
        }

        private void txtVehicleTypeCode_TextChanged(object sender, EventArgs e)
        {
            UpdateVehicleTypeDescription();
        }

        private void cbxMakes_Leave(object sender, EventArgs e)
        {
            // Only an emptied make box clears the selection. Going through VehicleMake with null
            // clears the model as well.
            if (!string.IsNullOrEmpty(cbxMakes.Text))
            {
                return;
            }
            VehicleMake = null;
        }

        override protected void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with layout suspended until all of them are added. It sets the year
        /// spinner's Maximum to 2030 and its start value to 2004, the range that VehicleYear's
        /// setter checks. It also turns on KeyPreview for F1 handling and gives the buttons OK and
        /// Cancel dialog results, with CancelButton binding Escape to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DetailsForm));
            this.tblMakeDetails = new TableLayoutPanel();
            this.pnlFormButtons = new FlowLayoutPanel();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.gbDetails = new GroupBox();
            this.gbOther = new GroupBox();
            this.txtNotes = new TextBox();
            this.tblDetails = new TableLayoutPanel();
            this.lblMake = new Label();
            this.lblModel = new Label();
            this.lblVehicleType = new Label();
            this.cbxMakes = new VehicleMakeComboBox();
            this.cbxModels = new VehicleModelComboBox();
            this.txtVehicleTypeCode = new TextBox();
            this.lblVehicleYear = new Label();
            this.numVehicleYear = new NumericUpDown();
            this.lblVehicleTypeDescription = new Label();
            this.tblMakeDetails.SuspendLayout();
            this.pnlFormButtons.SuspendLayout();
            this.gbDetails.SuspendLayout();
            this.tblDetails.SuspendLayout();
            this.numVehicleYear.BeginInit();
            this.gbOther.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.tblMakeDetails, "tblMakeDetails");
            this.tblMakeDetails.Controls.Add(this.pnlFormButtons, 0, 2);
            this.tblMakeDetails.Controls.Add(this.gbDetails, 1, 0);
            this.tblMakeDetails.Controls.Add(this.gbOther, 0, 1);
            this.tblMakeDetails.Name = "tblMakeDetails";
            componentResourceManager.ApplyResources(this.pnlFormButtons, "pnlFormButtons");
            this.tblMakeDetails.SetColumnSpan(this.pnlFormButtons, 2);
            this.pnlFormButtons.Controls.Add(this.btnCancel);
            this.pnlFormButtons.Controls.Add(this.btnOk);
            this.pnlFormButtons.Name = "pnlFormButtons";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            componentResourceManager.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = Properties.Resources.LocalizedString014();
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.btnOk.DialogResult = DialogResult.OK;
            componentResourceManager.ApplyResources(this.btnOk, StringResources.GetString(37542));
            this.btnOk.Name = StringResources.GetString(37542);
            this.btnOk.Text = Properties.Resources.LocalizedString051();
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            componentResourceManager.ApplyResources(this.gbDetails, "gbDetails");
            this.gbDetails.Controls.Add(this.tblDetails);
            this.gbDetails.Name = "gbDetails";
            this.gbDetails.TabStop = false;
            componentResourceManager.ApplyResources(this.tblDetails, "tbl_tints_details");
            this.tblDetails.Controls.Add(this.lblMake, 0, 0);
            this.tblDetails.Controls.Add(this.cbxMakes, 1, 0);
            this.tblDetails.Controls.Add(this.lblVehicleType, 2, 1);
            this.tblDetails.Controls.Add(this.lblModel, 0, 1);
            this.tblDetails.Controls.Add(this.cbxModels, 1, 1);
            this.tblDetails.Controls.Add(this.txtVehicleTypeCode, 3, 1);
            this.tblDetails.Controls.Add(this.lblVehicleYear, 2, 0);
            this.tblDetails.Controls.Add(this.numVehicleYear, 3, 0);
            this.tblDetails.Controls.Add(this.lblVehicleTypeDescription, 3, 2);
            this.tblDetails.Name = "tbl_tints_details";
            componentResourceManager.ApplyResources(this.lblMake, "lblMake");
            this.lblMake.Name = "lblMake";
            componentResourceManager.ApplyResources(this.lblModel, "lblModel");
            this.lblModel.Name = "lblModel";
            componentResourceManager.ApplyResources(this.lblVehicleType, "lblVehicleType");
            this.lblVehicleType.Name = "lblVehicleType";
            componentResourceManager.ApplyResources(this.cbxMakes, "cbxMakes");
            this.cbxMakes.FormattingEnabled = true;
            this.cbxMakes.Name = "cbxMakes";
            this.cbxMakes.SelectedMake = null;
            this.cbxMakes.Sorted = true;
            this.cbxMakes.SelectedIndexChanged += new EventHandler(this.cbxMakes_SelectedIndexChanged);
            this.cbxMakes.Leave += new EventHandler(this.cbxMakes_Leave);
            componentResourceManager.ApplyResources(this.cbxModels, "cbxModels");
            this.cbxModels.FormattingEnabled = true;
            this.cbxModels.Name = "cbxModels";
            this.cbxModels.SelectedModel = null;
            this.cbxModels.Sorted = true;
            this.cbxModels.SelectedIndexChanged += new EventHandler(this.cbxModels_SelectedIndexChanged);
            componentResourceManager.ApplyResources(this.txtVehicleTypeCode, "txtVehicleTypeCode");
            this.txtVehicleTypeCode.Name = "txtVehicleTypeCode";
            this.txtVehicleTypeCode.TextChanged += new EventHandler(this.txtVehicleTypeCode_TextChanged);
            componentResourceManager.ApplyResources(this.lblVehicleYear, "lblVehicleYear");
            this.lblVehicleYear.Name = "lblVehicleYear";
            componentResourceManager.ApplyResources(this.numVehicleYear, "numVvehicleYear");
            this.numVehicleYear.Maximum = new decimal(new int[4] { 2030, 0, 0, 0 });
            this.numVehicleYear.Name = "numVvehicleYear";
            this.numVehicleYear.Value = new decimal(new int[4] { 2004, 0, 0, 0 });
            componentResourceManager.ApplyResources(this.lblVehicleTypeDescription, "lblVehicleTypeDescription");
            this.lblVehicleTypeDescription.BackColor = System.Drawing.SystemColors.Control;
            this.lblVehicleTypeDescription.Name = "lblVehicleTypeDescription";
            this.tblMakeDetails.SetColumnSpan(this.gbOther, 2);
            this.gbOther.Controls.Add(this.txtNotes);
            componentResourceManager.ApplyResources(this.gbOther, "gbOther");
            this.gbOther.Name = "gbOther";
            this.gbOther.TabStop = false;
            componentResourceManager.ApplyResources(this.txtNotes, "txtNotes");
            this.txtNotes.Name = "txtNotes";
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tblMakeDetails);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DetailsForm";
            this.ShowInTaskbar = false;
            this.tblMakeDetails.ResumeLayout(false);
            this.tblMakeDetails.PerformLayout();
            this.pnlFormButtons.ResumeLayout(false);
            this.gbDetails.ResumeLayout(false);
            this.gbDetails.PerformLayout();
            this.tblDetails.ResumeLayout(false);
            this.tblDetails.PerformLayout();
            this.numVehicleYear.EndInit();
            this.gbOther.ResumeLayout(false);
            this.gbOther.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
