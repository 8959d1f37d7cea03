namespace CylinderCompression.CompensationSettings
{
	partial class CompensationValuesUI
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			Velbebex.Automotive.DSP.UnitRate unitRate1 = new Velbebex.Automotive.DSP.UnitRate();
			Velbebex.Automotive.DSP.UnitRate unitRate2 = new Velbebex.Automotive.DSP.UnitRate();
			this.labelSensorVolume = new System.Windows.Forms.Label();
			this.labelCompressionRatio = new System.Windows.Forms.Label();
			this.labelSensorCompensate = new System.Windows.Forms.Label();
			this.labelCylinderDisplacement = new System.Windows.Forms.Label();
			this.chkCompensate = new System.Windows.Forms.CheckBox();
			this.numCompRatio = new MelnoZa.Common.Controls.NumericalUpDownCRatioUnit();
			this.chkUsePressureSensor = new System.Windows.Forms.CheckBox();
			this.labelSensor = new System.Windows.Forms.Label();
			this.numCylinderDisplacement = new MelnoZa.Common.Controls.UnitNumericalUpDown();
			this.numEngDisplacement = new MelnoZa.Common.Controls.NumericalUpDownAutomotiveUnit();
			this.labelCylinderDisplacementEngine = new System.Windows.Forms.Label();
			this.numSensorVolume = new MelnoZa.Common.Controls.UnitNumericalUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numCompRatio)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numCylinderDisplacement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numEngDisplacement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSensorVolume)).BeginInit();
			this.SuspendLayout();
			// 
			// labelSensorVolume
			// 
			this.labelSensorVolume.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(5));
			this.labelSensorVolume.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelSensorVolume.Name = ResourceStrings.Lookup(24497);
			this.labelSensorVolume.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelSensorVolume.TabIndex = 4;
			this.labelSensorVolume.Text = ResourceStrings.Lookup(24497);
			this.labelSensorVolume.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// labelCompressionRatio
			// 
			this.labelCompressionRatio.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(96));
			this.labelCompressionRatio.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelCompressionRatio.Name = ResourceStrings.Lookup(24456);
			this.labelCompressionRatio.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelCompressionRatio.TabIndex = EmbeddedData.GetInt32(4);
			this.labelCompressionRatio.Text = ResourceStrings.Lookup(24456);
			this.labelCompressionRatio.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// labelSensorCompensate
			// 
			this.labelSensorCompensate.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(97));
			this.labelSensorCompensate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelSensorCompensate.Name = ResourceStrings.Lookup(24340);
			this.labelSensorCompensate.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelSensorCompensate.TabIndex = EmbeddedData.GetInt32(5);
			this.labelSensorCompensate.Text = ResourceStrings.Lookup(24340);
			this.labelSensorCompensate.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// labelCylinderDisplacement
			// 
			this.labelCylinderDisplacement.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(98));
			this.labelCylinderDisplacement.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelCylinderDisplacement.Name = ResourceStrings.Lookup(24431);
			this.labelCylinderDisplacement.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelCylinderDisplacement.TabIndex = EmbeddedData.GetInt32(22);
			this.labelCylinderDisplacement.Text = ResourceStrings.Lookup(24431);
			this.labelCylinderDisplacement.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// chkCompensate
			// 
			this.chkCompensate.AutoSize = true;
			this.chkCompensate.Enabled = false;
			this.chkCompensate.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(62));
			this.chkCompensate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.chkCompensate.Name = ResourceStrings.Lookup(24520);
			this.chkCompensate.Size = new System.Drawing.Size(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(62));
			this.chkCompensate.TabIndex = EmbeddedData.GetInt32(23);
			this.chkCompensate.UseVisualStyleBackColor = true;
			this.chkCompensate.CheckedChanged += new System.EventHandler(this.OnCompensationActiveCheckChanged);
			// 
			// numCompRatio
			// 
			this.numCompRatio.DecimalPlaces = 1;
			this.numCompRatio.Enabled = false;
			this.numCompRatio.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(100));
			this.numCompRatio.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.numCompRatio.Name = ResourceStrings.Lookup(24451);
			this.numCompRatio.Size = new System.Drawing.Size(EmbeddedData.GetInt32(101), EmbeddedData.GetInt32(82));
			this.numCompRatio.TabIndex = EmbeddedData.GetInt32(7);
			this.numCompRatio.ValueChanged += new System.EventHandler(this.OnCompressionRatioChanged);
			// 
			// chkUsePressureSensor
			// 
			this.chkUsePressureSensor.AutoSize = true;
			this.chkUsePressureSensor.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(102));
			this.chkUsePressureSensor.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.chkUsePressureSensor.Name = ResourceStrings.Lookup(24354);
			this.chkUsePressureSensor.Size = new System.Drawing.Size(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(62));
			this.chkUsePressureSensor.TabIndex = EmbeddedData.GetInt32(60);
			this.chkUsePressureSensor.UseVisualStyleBackColor = true;
			this.chkUsePressureSensor.CheckedChanged += new System.EventHandler(this.OnUsePressureSensorChanged);
			// 
			// labelSensor
			// 
			this.labelSensor.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(103));
			this.labelSensor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelSensor.Name = ResourceStrings.Lookup(24549);
			this.labelSensor.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelSensor.TabIndex = EmbeddedData.GetInt32(62);
			this.labelSensor.Text = ResourceStrings.Lookup(24572);
			this.labelSensor.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// numCylinderDisplacement
			// 
			this.numCylinderDisplacement.DecimalPlaces = 4;
			unitRate1.Value = EmbeddedData.GetDouble(5);
			this.numCylinderDisplacement.DisplayUnit = unitRate1;
			this.numCylinderDisplacement.Enabled = false;
			this.numCylinderDisplacement.Increment = new decimal(new int[] {
			1,
			0,
			0,
			EmbeddedData.GetInt32(104)});
			this.numCylinderDisplacement.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(105));
			this.numCylinderDisplacement.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.numCylinderDisplacement.Name = ResourceStrings.Lookup(24433);
			this.numCylinderDisplacement.Size = new System.Drawing.Size(EmbeddedData.GetInt32(101), EmbeddedData.GetInt32(82));
			this.numCylinderDisplacement.TabIndex = EmbeddedData.GetInt32(42);
			this.numCylinderDisplacement.ValueChanged += new System.EventHandler(this.OnCylinderDispValueChanged);
			// 
			// numEngDisplacement
			// 
			this.numEngDisplacement.Enabled = false;
			this.numEngDisplacement.Increment = new decimal(new int[] {
			EmbeddedData.GetInt32(106),
			0,
			0,
			0});
			this.numEngDisplacement.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(34));
			this.numEngDisplacement.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.numEngDisplacement.Maximum = new decimal(new int[] {
			EmbeddedData.GetInt32(107),
			0,
			0,
			0});
			this.numEngDisplacement.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numEngDisplacement.Name = ResourceStrings.Lookup(24528);
			this.numEngDisplacement.Size = new System.Drawing.Size(EmbeddedData.GetInt32(101), EmbeddedData.GetInt32(82));
			this.numEngDisplacement.TabIndex = EmbeddedData.GetInt32(29);
			this.numEngDisplacement.Value = new decimal(new int[] {
			EmbeddedData.GetInt32(108),
			0,
			0,
			0});
			this.numEngDisplacement.ValueChanged += new System.EventHandler(this.OnEngDisplaceValueChanged);
			// 
			// labelCylinderDisplacementEngine
			// 
			this.labelCylinderDisplacementEngine.Location = new System.Drawing.Point(EmbeddedData.GetInt32(42), EmbeddedData.GetInt32(109));
			this.labelCylinderDisplacementEngine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelCylinderDisplacementEngine.Name = ResourceStrings.Lookup(24422);
			this.labelCylinderDisplacementEngine.Size = new System.Drawing.Size(EmbeddedData.GetInt32(95), EmbeddedData.GetInt32(52));
			this.labelCylinderDisplacementEngine.TabIndex = EmbeddedData.GetInt32(68);
			this.labelCylinderDisplacementEngine.Text = ResourceStrings.Lookup(24417);
			this.labelCylinderDisplacementEngine.TextAlign = (System.Drawing.ContentAlignment)EmbeddedData.GetInt32(29);
			// 
			// numSensorVolume
			// 
			this.numSensorVolume.DecimalPlaces = 4;
			unitRate2.Value = EmbeddedData.GetDouble(5);
			this.numSensorVolume.DisplayUnit = unitRate2;
			this.numSensorVolume.Enabled = false;
			this.numSensorVolume.Increment = new decimal(new int[] {
			1,
			0,
			0,
			EmbeddedData.GetInt32(110)});
			this.numSensorVolume.Location = new System.Drawing.Point(EmbeddedData.GetInt32(99), EmbeddedData.GetInt32(106));
			this.numSensorVolume.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.numSensorVolume.Maximum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numSensorVolume.Name = ResourceStrings.Lookup(24401);
			this.numSensorVolume.Size = new System.Drawing.Size(EmbeddedData.GetInt32(101), EmbeddedData.GetInt32(82));
			this.numSensorVolume.TabIndex = EmbeddedData.GetInt32(58);
			this.numSensorVolume.ValueChanged += new System.EventHandler(this.OnSensorVolumeValueChanged);
			// 
			// CompensationValuesUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(EmbeddedData.GetSingle(9), EmbeddedData.GetSingle(10));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.numSensorVolume);
			this.Controls.Add(this.labelCylinderDisplacementEngine);
			this.Controls.Add(this.numEngDisplacement);
			this.Controls.Add(this.numCylinderDisplacement);
			this.Controls.Add(this.labelSensor);
			this.Controls.Add(this.chkUsePressureSensor);
			this.Controls.Add(this.numCompRatio);
			this.Controls.Add(this.chkCompensate);
			this.Controls.Add(this.labelCylinderDisplacement);
			this.Controls.Add(this.labelSensorCompensate);
			this.Controls.Add(this.labelCompressionRatio);
			this.Controls.Add(this.labelSensorVolume);
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.Name = ResourceStrings.Lookup(24331);
			this.Size = new System.Drawing.Size(EmbeddedData.GetInt32(111), EmbeddedData.GetInt32(112));
			((System.ComponentModel.ISupportInitialize)(this.numCompRatio)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numCylinderDisplacement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numEngDisplacement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSensorVolume)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelSensorVolume;
		private System.Windows.Forms.Label labelCompressionRatio;
		private System.Windows.Forms.Label labelSensorCompensate;
		private System.Windows.Forms.Label labelCylinderDisplacement;
		private System.Windows.Forms.CheckBox chkCompensate;
		private System.Windows.Forms.CheckBox chkUsePressureSensor;
		private System.Windows.Forms.Label labelSensor;
		private MelnoZa.Common.Controls.UnitNumericalUpDown numCylinderDisplacement;
		private MelnoZa.Common.Controls.NumericalUpDownAutomotiveUnit numEngDisplacement;
		private System.Windows.Forms.Label labelCylinderDisplacementEngine;
		private MelnoZa.Common.Controls.UnitNumericalUpDown numSensorVolume;
		private MelnoZa.Common.Controls.NumericalUpDownCRatioUnit numCompRatio;
	}
}
