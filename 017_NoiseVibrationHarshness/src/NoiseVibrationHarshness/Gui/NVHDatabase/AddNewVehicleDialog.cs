/*
 * Hosts a CarMakeAndModelPanel that fills the whole window and turns its Cancelled and
 * NewVehicleCreated events into a DialogResult and a close. The constructor builds the panel from
 * the vehicle database and tire lookup, runs InitializeComponent, then sizes the window to the
 * panel. When a vehicle is created, the event sender is exposed through Powertrain if it
 * implements IPowertrain.
 */
using QuavoRix;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public partial class AddNewVehicleDialog : Form
    {
        private readonly CarMakeAndModelPanel carMakeAndModelPanel1;
        private IPowertrain _Powertrain;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IPowertrain Powertrain
        {
            get => _Powertrain;
            private set => _Powertrain = value;
        }

        public AddNewVehicleDialog(PowertrainCollection vehicleDatabase, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            SuspendLayout();
            // 
            // carMakeAndModelPanel1
            // 
            carMakeAndModelPanel1 = new CarMakeAndModelPanel(vehicleDatabase, tireCorrectionFactorsLookup)
            {
                Dock = DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                Name = "carMakeAndModelPanel1",
                TabIndex = 0
            };

            InitializeComponent();
            // InitializeComponent sets ClientSize to 317x535, so it is reset afterwards to make
            // the window match the panel's own size.
            ClientSize = carMakeAndModelPanel1.Size;

            Controls.Add(carMakeAndModelPanel1);

            ResumeLayout(false);

            carMakeAndModelPanel1.Cancelled += new EventHandler(CarMakeAndModelPanel1_Cancelled);
            carMakeAndModelPanel1.NewVehicleCreated += new EventHandler(CarMakeAndModelPanel1_NewVehicleCreated);
        }

        private void CarMakeAndModelPanel1_Cancelled(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void CarMakeAndModelPanel1_NewVehicleCreated(object sender, EventArgs e)
        {
            // The result comes from the sender, not from EventArgs. If the sender is not an
            // IPowertrain, Powertrain is null and the result is Cancel. Callers should check for
            // DialogResult.OK before reading Powertrain.
            Powertrain = sender as IPowertrain;

            if (Powertrain == null)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // The panel is created outside InitializeComponent and is not in components, so it
                // is disposed here explicitly.
                carMakeAndModelPanel1?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
