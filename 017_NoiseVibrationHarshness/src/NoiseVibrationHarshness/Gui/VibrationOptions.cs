/*
 * Windows Forms dialog that shows vibration settings on four tab pages: graph, FFT, filter and
 * features. The constructor subscribes to settings change notifications, hands the analyser and
 * settings to the child panels, then copies the current settings into the controls. Later changes
 * arrive through those subscriptions and are mirrored into the feature panel or the three filter
 * panels. Dispose detaches the same handlers. The reset button applies a freshly built settings
 * object to the controls and raises ResetScalingViews.
 */
using System;
using System.Windows.Forms;
using QuavoRix;
using Velbebex.Common.Dal.DeviceProbes;

namespace NoiseVibrationHarshness.Gui;

public class VibrationOptions : Form
{
	private readonly Settings.VibrationSettings settings;
	private readonly ReadOnlyProperty<IDeviceProbeStatus[]> deviceProbes;

	/// <summary>
	/// Backing delegate for the event; it stays null until someone subscribes, which is why it is
	/// invoked with ?.
	/// </summary>
	private Action? resetScalingViews;
	/// <summary>
	/// Requests that the views using these options should reset their auto scaling mode
	/// </summary>
	public event Action ResetScalingViews { add => resetScalingViews += value; remove => resetScalingViews -= value; }

	internal VibrationOptions(
		Settings.VibrationSettings settings,
		VibrationAnalyser vibrationAnalyser,
		ReadOnlyProperty<IDeviceProbeStatus[]> deviceProbes)
	{
		this.settings = settings;
		this.deviceProbes = deviceProbes;
		// Must run before any wiring below, since it creates the child panels referenced
		// afterwards.
		InitializeComponent();
		LocalizeControls();

		// These four subscriptions are matched one for one by removals in Dispose; adding one here
		// without removing it there leaves the settings object referencing a disposed form.
		settings.AddAdvancedModeListener(AdvancedModeChanged);
		settings.AddEnableNvhWizardListener(EnableWizardNvh);
		settings.CalculateRoadSpeedChanged += SettingsOnCalculateRoadSpeedChanged;
		settings.AdvancedOptions.AdvancedOptionsChanged += AdvancedOptionsChanged;
		fftOptions.VibrationAnalyser = vibrationAnalyser;
		fftOptions.SetAdvancedOptions(settings);
		fftOptions.EnableWizardNvh(settings);
		filterOptions.VibrationAnalyser = vibrationAnalyser;
		filterOptions.SetAdvancedOptions(settings);
		graphOptions.VibrationAnalyser = vibrationAnalyser;
		graphOptions.SetAdvancedOptions(settings);
		// Initial sync through the same handlers used for change notifications, so the startup and
		// live-update paths stay identical.
		SetValuesFromSettings(settings);
	}

	/// <summary>
	/// These three properties store nothing themselves; they read and write featureOptions and are
	/// exposed to the designer serializer.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
	public bool AdvancedMode
	{
		get { return featureOptions.AdvancedMode; }
		set { featureOptions.AdvancedMode = value; }
	}

	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
	public bool EnableWizard
	{
		get { return featureOptions.EnableWizard; }
		set { featureOptions.EnableWizard = value; }
	}

	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
	public bool CalculateRoadSpeed
	{
		get { return featureOptions.CalculateRoadSpeed; }
		set { featureOptions.CalculateRoadSpeed = value; }
	}

	private void LocalizeControls()
	{
		fft.Text = Properties.Resources.VibrationOptions_FFT;
		graph.Text = Properties.Resources.VibrationOptions_Graph;
		filter.Text = Properties.Resources.VibrationOptions_Filter;
		features.Text = Properties.Resources.VibrationOptions_Features;
		btnOk.Text = Properties.Resources.VibrationOptions_Reset;
		Text = Properties.Resources.VibrationOptions_Title;
	}

	private void SetValuesFromSettings(Settings.VibrationSettings vibrationSettings)
	{
		AdvancedModeChanged(vibrationSettings.AdvancedMode);
		AdvancedOptionsChanged(vibrationSettings.AdvancedOptions);
		EnableWizardNvh(vibrationSettings.EnableNvhWizard);
		CalculateRoadSpeed = vibrationSettings.CalculateRoadSpeed;
	}

	private void SettingsOnCalculateRoadSpeedChanged(object? sender, EventArgs e)
	{
		CalculateRoadSpeed = settings.CalculateRoadSpeed;
	}

	private void EnableWizardNvh(bool val)
	{
		EnableWizard = val;
	}

	private void AdvancedModeChanged(bool val)
	{
		AdvancedMode = val;
	}

	/// <summary>
	/// The same options object is pushed to the graph, filter and FFT panels so all three agree.
	/// </summary>
	private void AdvancedOptionsChanged(Settings.AdvancedOptions options)
	{
		graphOptions.ResetFilterValues(options);
		filterOptions.ResetFilterValues(options);
		fftOptions.ResetFilterValues(options);
	}
	/// <summary>
	/// Although wired to the Cancel button, it closes the dialog with DialogResult.OK.
	/// </summary>
	private void BtnCancel_Click(object? sender, EventArgs e)
	{
		DialogResult = DialogResult.OK;
		Close();
	}

	/// <summary>
	/// Builds a new settings object locally and applies it only to the controls; the form's stored
	/// settings field is left as it was. Listeners are then told to reset auto scaling.
	/// </summary>
	private void BtnOk_Click(object? sender, EventArgs e)
	{
		Settings.VibrationSettings settings = new(new Settings.FeaturesLookupBehaviour(), deviceProbes);
		SetValuesFromSettings(settings);
		resetScalingViews?.Invoke();
	}

 /// <summary>
 /// Unsubscribing here matters because the settings object can outlive this form and its events
 /// would otherwise keep it reachable.
 /// </summary>
 protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			settings.RemoveAdvancedModeListener(AdvancedModeChanged);
			settings.RemoveEnableNvhWizardListener(EnableWizardNvh);
			settings.CalculateRoadSpeedChanged -= SettingsOnCalculateRoadSpeedChanged;
			settings.AdvancedOptions.AdvancedOptionsChanged -= AdvancedOptionsChanged;
			components?.Dispose();
		}

		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			btnCancel = new Button();
			btnOk = new Button();
			ctlVibrationPage = new TabControl();
			graph = new TabPage();
			graphOptions = new GraphOptions();
			fft = new TabPage();
			fftOptions = new FftOptions();
			filter = new TabPage();
			filterOptions = new FilterOptions();
			features = new TabPage();
			featureOptions = new FeatureOptions();
			ctlVibrationPage.SuspendLayout();
			graph.SuspendLayout();
			fft.SuspendLayout();
			filter.SuspendLayout();
			features.SuspendLayout();
			SuspendLayout();
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.ImeMode = ImeMode.NoControl;
			btnCancel.Location = new(469, 470);
			btnCancel.Margin = new(4, 4, 4, 4);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new(205, 178);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += BtnCancel_Click;
			// 
			// btnOk
			// 
			btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk.ImeMode = ImeMode.NoControl;
			btnOk.Location = new(471, 470);
			btnOk.Margin = new(4, 4, 4, 4);
			btnOk.Name = "btnOk";
			btnOk.Size = new(205, 178);
			btnOk.TabIndex = 4;
			btnOk.Text = "Ok";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += BtnOk_Click;
			// 
			// ctlVibrationPage
			// 
			ctlVibrationPage.Controls.Add(graph);
			ctlVibrationPage.Controls.Add(fft);
			ctlVibrationPage.Controls.Add(filter);
			ctlVibrationPage.Controls.Add(features);
			ctlVibrationPage.Location = new(0, 0);
			ctlVibrationPage.Margin = new(4, 4, 4, 4);
			ctlVibrationPage.Name = "ctlVibrationPage";
			ctlVibrationPage.SelectedIndex = 0;
			ctlVibrationPage.Size = new(472, 185);
			ctlVibrationPage.TabIndex = 12;
			// 
			// graph
			// 
			graph.Controls.Add(graphOptions);
			graph.Location = new(4, 11);
			graph.Margin = new(4, 4, 4, 4);
			graph.Name = "graph";
			graph.Padding = new(4, 4, 4, 4);
			graph.Size = new(473, 153);
			graph.TabIndex = 0;
			graph.Text = "Graph";
			graph.UseVisualStyleBackColor = true;
			// 
			// graphOptions
			// 
			graphOptions.Dock = DockStyle.Fill;
			graphOptions.Location = new(4, 4);
			graphOptions.Margin = new(12, 12, 12, 12);
			graphOptions.Name = "graphOptions";
			graphOptions.Size = new(474, 141);
			graphOptions.TabIndex = 0;
			graphOptions.VibrationAnalyser = null;
			// 
			// fft
			// 
			fft.Controls.Add(fftOptions);
			fft.Location = new(4, 11);
			fft.Margin = new(4, 4, 4, 4);
			fft.Name = "fft";
			fft.Padding = new(4, 4, 4, 4);
			fft.Size = new(473, 153);
			fft.TabIndex = 0;
			fft.Text = "FFT";
			fft.UseVisualStyleBackColor = true;
			// 
			// fftOptions
			// 
			fftOptions.AutoSize = true;
			fftOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			fftOptions.Dock = DockStyle.Fill;
			fftOptions.Location = new(4, 4);
			fftOptions.Margin = new(12, 12, 12, 12);
			fftOptions.Name = "fftOptions";
			fftOptions.Size = new(474, 141);
			fftOptions.TabIndex = 6;
			fftOptions.VibrationAnalyser = null;
			// 
			// filter
			// 
			filter.Controls.Add(filterOptions);
			filter.Location = new(4, 11);
			filter.Margin = new(4, 4, 4, 4);
			filter.Name = "filter";
			filter.Size = new(473, 153);
			filter.TabIndex = 6;
			filter.Text = "Filter";
			filter.UseVisualStyleBackColor = true;
			// 
			// filterOptions
			// 
			filterOptions.Dock = DockStyle.Fill;
			filterOptions.Location = new(0, 0);
			filterOptions.Margin = new(12, 12, 12, 12);
			filterOptions.Name = "filterOptions";
			filterOptions.Size = new(473, 153);
			filterOptions.TabIndex = 0;
			filterOptions.VibrationAnalyser = null;
			// 
			// features
			// 
			features.Controls.Add(featureOptions);
			features.Location = new(4, 11);
			features.Margin = new(4, 4, 4, 4);
			features.Name = "features";
			features.Padding = new(4, 4, 4, 4);
			features.Size = new(473, 153);
			features.TabIndex = 1;
			features.Text = "Features";
			features.UseVisualStyleBackColor = true;
			// 
			// featureOptions
			// 
			featureOptions.AdvancedMode = false;
			featureOptions.AutoSize = true;
			featureOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			featureOptions.CalculateRoadSpeed = false;
			featureOptions.Dock = DockStyle.Fill;
			featureOptions.EnableWizard = false;
			featureOptions.Location = new(4, 4);
			featureOptions.Margin = new(12, 12, 12, 12);
			featureOptions.Name = "featureOptions";
			featureOptions.Size = new(474, 141);
			featureOptions.TabIndex = 0;
			// 
			// VibrationOptions
			// 
			AutoScaleDimensions = new(11F, 9F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new(475, 238);
			Controls.Add(ctlVibrationPage);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Margin = new(4, 4, 4, 4);
			MaximizeBox = false;
			Name = "VibrationOptions";
			ShowIcon = false;
			Text = "Vibration Options";
			ctlVibrationPage.ResumeLayout(false);
			graph.ResumeLayout(false);
			fft.ResumeLayout(false);
			fft.PerformLayout();
			filter.ResumeLayout(false);
			features.ResumeLayout(false);
			features.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Stays null unless the designer adds components, hence the null-conditional Dispose.
		/// </summary>
		private System.ComponentModel.IContainer? components = null;
		private Button btnCancel;
		private TabControl ctlVibrationPage;
		private TabPage graph;
		private GraphOptions graphOptions;
		private TabPage fft;
		private FftOptions fftOptions;
		private TabPage features;
		private FeatureOptions featureOptions;
		private Button btnOk;
		private TabPage filter;
		private FilterOptions filterOptions;
		#endregion
}
