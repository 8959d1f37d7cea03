/*
 * Binds one CompressionTestArguments instance to the pressure-sensor, compensation,
 * compression-ratio, sensor-volume and displacement inputs. Each change handler writes the edited
 * value straight into that instance, and UpdateValuesToScreen copies the instance's values back
 * into the controls. Engine and per-cylinder displacement are kept in step by converting one into
 * the other. The two displacement handlers are detached during each conversion so that the
 * programmatic Value change does not bounce between them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using MelnoZa.Common;
using MelnoZa.Common.Controls;

using Velbebex.Common;

using CylinderCompression.Analyser;
using CylinderCompression.Properties;

namespace CylinderCompression.CompensationSettings
{
	public partial class CompensationValuesUI : UserControl
	{
		/// <summary>
		/// Every handler reads from or writes to this instance, which the caller supplies at
		/// construction.
		/// </summary>
		readonly CompressionTestArguments compAnalysis;

		public CompensationValuesUI(CompressionTestArguments compressionArguments)
		{
            compAnalysis = compressionArguments;

            InitializeComponent();
            // This must run after InitializeComponent, because the labels only exist then; it
            // replaces the label texts the designer set.
            InitializeComponentStrings();

            numCylinderDisplacement.DisplayUnit = new UnitLiters();
            numSensorVolume.DisplayUnit = new UnitLiters();
		}
		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int NumberOfCylinders
		{
			set 
			{
				// The count is stored first because the transform divides by it. A count of zero
				// makes the quotient infinite, and the decimal conversion then throws.
				compAnalysis.CylinderCount = value;
				PerformCylinderDisplacementEngineDisplacementTransform();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each assignment raises the matching change handler, so every value is also written back
		/// into compAnalysis. The sensor flag is set first, so it enables the other inputs before
		/// they are filled.
		/// </summary>
		public void UpdateValuesToScreen() 
		{
			chkUsePressureSensor.Checked = compAnalysis.UsePressureSensor;

			chkCompensate.Checked = compAnalysis.CompensateForSensor;

			numCylinderDisplacement.Value = (decimal)compAnalysis.CylinderDisplacement;

			numCompRatio.Value = (decimal)compAnalysis.CompressionRatio;

			numSensorVolume.Value = (decimal)compAnalysis.SensorVolume;
		}

		void InitializeComponentStrings() 
		{
			labelSensorVolume.Text = Resources.GetResourceText06();
			labelCylinderDisplacement.Text = Resources.GetResourceText23();
			labelCylinderDisplacementEngine.Text = MelnoZa.Common.Properties.Resources.CompensationValuesUI_InitializeComponent_Engine_Capacity;
			labelSensorCompensate.Text = Resources.GetResourceText08();
			labelSensor.Text = MelnoZa.Common.Properties.Resources.CompensationValuesUI_InitializeComponent_Use_Pressure_Sensor;
			labelCompressionRatio.Text = Resources.GetResourceText11();
		}
		void PerformCylinderDisplacementEngineDisplacementTransform()
		{
			Double engineCapacity = Convert.ToDouble(numEngDisplacement.Value);

			// For example, 2000 over 4 cylinders gives 500, which is then divided by the embedded
			// factor.
			Double cylinderCapacity = engineCapacity/compAnalysis.CylinderCount;

			numCylinderDisplacement.Value = (decimal)(cylinderCapacity/EmbeddedData.GetDouble(28));
		}

		void PerformEngineDisplacementCylinderDisplacementTransform()
		{

			Double cylinderCapacity=Convert.ToDouble(numCylinderDisplacement.Value);
			
			// Inverse of the per-cylinder transform: multiplying by the count and the same factor
			// returns the engine value, up to rounding.
			Double engineCapacity=cylinderCapacity*compAnalysis.CylinderCount*EmbeddedData.GetDouble(28);

			// Out-of-range results are dropped, so the engine field keeps its old value; the upper
			// bound is exclusive.
			if ((engineCapacity<(Double)numEngDisplacement.Maximum)&&(engineCapacity>=(Double)numEngDisplacement.Minimum))
			{

				numEngDisplacement.Value=(decimal)engineCapacity;
			}

		}

		void OnCompressionRatioChanged(object sender, EventArgs e)
		{
			NumericUpDown nudCompressionRatio = sender as NumericUpDown;
			// This is only wired to numCompRatio, so the cast matches the sender.
			compAnalysis.CompressionRatio = (Double)nudCompressionRatio.Value;
		}

		void OnCompensationActiveCheckChanged(object sender, EventArgs e)
		{
			CheckBox chkBox = sender as CheckBox;
			Tracer.WriteInfo(ControlTextConstant.CompensationActive 
				+ (chkBox.Checked == true 
						? ControlTextConstant.CompensationStateActive 
						: ControlTextConstant.CompensationStateInactive), 
				string.Empty, true, false, 
				ControlTextConstant.CompensationCategory, 
				ControlTextConstant.CompensationClass);

			compAnalysis.CompensateForSensor = chkBox.Checked;

		}

		void OnUsePressureSensorChanged(object sender, EventArgs e)
		{
			CheckBox chkBox = sender as CheckBox;
			Tracer.WriteInfo(ControlTextConstant.UsePressureSensorCaption 
				+ (chkBox.Checked == true 
					? ControlTextConstant.Enabled
					: ControlTextConstant.Disabled),
				string.Empty, true, false, 
				ControlTextConstant.CompensationCategory, 
				ControlTextConstant.CompensationClass);

			// The same Checked state enables or disables all five dependent inputs, which the
			// designer starts disabled.
			compAnalysis.UsePressureSensor = chkUsePressureSensor.Checked;
			chkCompensate.Enabled = chkUsePressureSensor.Checked;
			numCylinderDisplacement.Enabled = chkUsePressureSensor.Checked;
			numCompRatio.Enabled = chkUsePressureSensor.Checked;
			numSensorVolume.Enabled = chkUsePressureSensor.Checked;
			numEngDisplacement.Enabled = chkUsePressureSensor.Checked;
		}

		void OnCylinderDispValueChanged(object sender, EventArgs e)
		{
			// Without this detach, setting the engine value would raise OnEngDisplaceValueChanged,
			// which would in turn set the cylinder value again.
			RemoveCylinderDisplacementEngineDisplacementMethods();

			PerformEngineDisplacementCylinderDisplacementTransform();
			OnCylinderDisplacementValueChanged();

			AddCylinderDisplacementEngineDisplacementMethods();
		}

		void OnEngDisplaceValueChanged(object sender, EventArgs e)
		{
			
			RemoveCylinderDisplacementEngineDisplacementMethods();				
			
			PerformCylinderDisplacementEngineDisplacementTransform();
			// This stores the freshly recomputed per-cylinder value, not the engine figure.
			OnCylinderDisplacementValueChanged();
			
			AddCylinderDisplacementEngineDisplacementMethods();


		}

		void OnCylinderDisplacementValueChanged() 
		{
			compAnalysis.CylinderDisplacement = (Double)numCylinderDisplacement.Value;
		}
		void RemoveCylinderDisplacementEngineDisplacementMethods()
		{
			// Removal with a new delegate works because delegates compare equal by target and
			// method.
			numEngDisplacement.ValueChanged -= new EventHandler(OnEngDisplaceValueChanged);
			numCylinderDisplacement.ValueChanged -= new EventHandler(OnCylinderDispValueChanged);
		}

		void AddCylinderDisplacementEngineDisplacementMethods()
		{
			numEngDisplacement.ValueChanged += new EventHandler(OnEngDisplaceValueChanged);
			numCylinderDisplacement.ValueChanged += new EventHandler(OnCylinderDispValueChanged);
		}

		void OnSensorVolumeValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nudSensorVolume = sender as NumericUpDown;
			compAnalysis.SensorVolume = (Double)nudSensorVolume.Value;
		}

		#endregion
	}
}
