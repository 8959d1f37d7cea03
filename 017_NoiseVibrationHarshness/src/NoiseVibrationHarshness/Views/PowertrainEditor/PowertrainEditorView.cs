/*
 * Hosts a WinForms editor for a vehicle powertrain: it builds its controls in code and binds them
 * to a PowertrainEditorViewModel. The constructor builds the control tree, replaces the design
 * texts with localized ones, then attaches the view model. From then on, view-model
 * PropertyChanged events drive the radio-button state, panel visibility, tire-editor placement and
 * background image. Every such event also re-runs a pass that enables vibration orders in the
 * VibrationController. User input flows back through data bindings and the drive-type radio
 * buttons. The view also reads and writes the active powertrain as XML, and hands out wizard steps
 * that DisposeWizardStages later releases.
 */
using QuavoRix;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using TSWizards;
using NoiseVibrationHarshness.Wizards.PowertrainEditor;

/// <inheritdoc cref="IPowertrainEditor" />
internal sealed class PowertrainEditorView : UserControl, IPowertrainEditor
{
	/// <summary>
	/// Source of the vibration list that OnViewModelPropertyChanged walks after each view-model
	/// change; the view changes the entries' Enabled flags but never disposes the controller.
	/// </summary>
	private readonly VibrationController _vibrationController;
	/// <summary>
	/// Feature switches read in three places: at construction for the basic-database button, in
	/// SetEnginePosition for the car picture, and passed on to the gearing step and the basic
	/// database popup.
	/// </summary>
	private readonly IOemFeatures _oemFeatures;

	/// <inheritdoc cref="PowertrainEditorView" />
	public PowertrainEditorView(PowertrainEditorViewModel viewModel, VibrationController vibrationController, IOemFeatures oemFeatures)
	{
		_vibrationController = vibrationController;
		_oemFeatures = oemFeatures;

		// Must run first, because it creates every control that the following calls write to.
		SetupBindings();
		// Runs after SetupBindings so the localized strings replace the design-time texts set
		// there.
		ApplyLocalizedTexts();
		// Attached last, once controls and bindings exist, because SetViewModel pushes the model's
		// state into them.
		SetViewModel(viewModel);

		// Overrides the Visible = false that SetupBindings gives the button.
		_showBasicDatabaseButton.Visible = _oemFeatures.AllowAdvancedConfiguration;
		// Disposed is raised from base.Dispose, after the Dispose override has unhooked the tach
		// handler.
		Disposed += OnDisposed;
	}

	/// <summary>
	/// Explicit interface member that forwards to Control.Name, so the host reads and writes the
	/// same name WinForms uses.
	/// </summary>
	string IPowertrainEditor.Name
	{
		get => base.Name;
		set => base.Name = value;
	}

	/// <summary>
	/// Unhooking stops the view model from holding this view through its PropertyChanged delegate.
	/// Clearing the field makes later calls of the public methods and handlers return early.
	/// </summary>
	private void OnDisposed(object? sender, EventArgs e)
	{
		if (_viewModel is not null)
		{
			_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
		}

		_viewModel = null;
	}

	/// <summary>
	/// Applies the localized texts to the controls.
	/// </summary>
	private void ApplyLocalizedTexts()
	{
		_tireTurnCorrectionFactorLabel.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_TireCorrectionFactor;
		_groupBoxVehicleDetails.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_VehicleDetails;
		_fourWheelDriveButton.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_FourWheelDrive;
		_frontWheelDriveButton.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_FrontWheelDrive;
		_rearWheelDriveButton.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_RearWheelDrive;
		_allWheelDriveButton.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_AllWheelDrive;
		_differentialRatioLabel.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_DifferentialRatio;
		_finalDriveRatioLabel.Text = NoiseVibrationHarshness.Properties.Resources.PowertrainEditorView_FinalDriveRatio;
	}

	/// <summary>
	/// Gets the view model.
	/// </summary>
	private PowertrainEditorViewModel? GetViewModel() => _viewModel;

	/// <summary>
	/// Binds the view model.
	/// </summary>
	public void SetViewModel(PowertrainEditorViewModel? viewModel)
	{
		// Unhook the previous model first, so a replaced model no longer drives this view and the
		// handler is never attached twice.
		if (_viewModel is not null)
		{
			_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
		}

		_viewModel = viewModel;
		// Replaces the design-time type set in SetupBindings, so the three NumericUpDown bindings
		// now read and write this instance.
		_bindingSource.DataSource = viewModel;

		if (viewModel is not null)
		{
			// The child editors get their own sub-view models through DataContext rather than
			// through the binding source.
			_engineEditorView.DataContext = viewModel.EngineEditorViewModel;
			_frontTireEditorView.DataContext = viewModel.FrontTireEditorViewModel;
			_rearTireEditorView.DataContext = viewModel.RearTireEditorViewModel;
			_finalDriveRatioTable.Visible = viewModel.FinalDriveRatioVisible;
			_rearDiffRatioTable.Visible = viewModel.RearDifferentialRatioVisible;
			SetEnginePosition(viewModel.EnginePosition);
			// Checking a radio button raises CheckedChanged, which writes the same drive type back
			// to the view model. The PropertyChanged subscription is added only afterwards, so
			// this sync never re-enters OnViewModelPropertyChanged.
			UpdateTransmissionTypeBindings(viewModel.TransmissionDriveType);
			// The image depends on both drive type and engine position, so it is recomputed here
			// and again whenever either property changes.
			_tableLayoutPanel23.BackgroundImage = viewModel.TransmissionDriveType.GetImage(viewModel.EnginePosition);

			viewModel.PropertyChanged += OnViewModelPropertyChanged;
		}
	}

	/// <inheritdoc />
	public void LoadFromXml(XmlNode node)
	{
		var powertrainNodes = node.SelectNodes("Configuration"); // the element Powertrain.WriteXml writes in SaveXml
		// SelectNodes returns the child elements named Configuration. With zero matches no switch
		// case applies, powertrain stays null and nothing is loaded.
		if (powertrainNodes is not null)
		{
			XmlElement? powertrain = null;

			// A count of 1 and a count above 1 both take the first node.
			switch (powertrainNodes.Count)
			{
				case 1:
					powertrain = powertrainNodes[0] as XmlElement;
					break;
				case > 1:
					// Multiple active powertrains: take the first one.
					powertrain = powertrainNodes[0] as XmlElement;
					break;
			}

			if (powertrain is not null)
			{
				// Without a view model there is nowhere to load into, so the XML is ignored.
				var viewModel = GetViewModel();
				if (viewModel is null)
				{
					return;
				}

				// Reads into the existing active powertrain and passes the view model's tire
				// correction lookup along to ReadXml.
				viewModel.ActivePowertrain.ReadXml(powertrain, GetViewModel()!.TireCorrectionFactorsLookup);
			}
		}
	}

	/// <inheritdoc />
	public void SaveXml(XmlWriter writer)
	{
		var viewModel = GetViewModel();
		if (viewModel is null)
		{
			return;
		}

		// Only the active powertrain is written; with no view model the writer receives nothing at
		// all.
		viewModel.ActivePowertrain.WriteXml(writer);
	}

	/// <inheritdoc />
	public IEnumerable<BaseStep> GetWizardStages(Action<NVHTab> MoveToTab, ITachController tachController)
	{
		// Without a view model this returns an empty sequence and makes no tach subscription.
		if (GetViewModel() is null) { return Array.Empty<BaseStep>(); }

		// The controller is kept so that DisposeWizardStages and Dispose can unsubscribe later.
		// Its TachInputChanged events copy the tach input type into the view model.
		_tachController = tachController;
		_tachController.TachInputChanged += OnTachController_TachControllerSetupChanged;

		var engineStage = new EngineInformationStep(GetViewModel()!.EngineEditorViewModel);

		// Route to global MoveToTab
		engineStage.MoveToTab += MoveToTab;

		// Steps are appended to the field list, which only DisposeWizardStages clears; the method
		// returns that same list.
		_wizardStages.Add(engineStage);
		_wizardStages.Add(new DrivetrainInformationStep(GetViewModel()!.DrivetrainStageViewModel));
		_wizardStages.Add(new DifferentialStageView(GetViewModel()!.DifferentialStageViewModel));

		var gearingStage = new GearingStageStep(GetViewModel()!.GearingStageViewModel, _oemFeatures);
		// Only the gearing step subscribes to the tach controller, which is why
		// DisposeWizardStages unsubscribes only steps of that type.
		gearingStage.SubscribeToTach(_tachController);
		_wizardStages.Add(gearingStage);

		var tireStage = new TireStageStep(GetViewModel()!.TireStageViewModel);
		// Both the engine step and the tire step forward their MoveToTab requests to the host's
		// callback.
		tireStage.MoveToTab += MoveToTab;
		_wizardStages.Add(tireStage);

		return _wizardStages;
	}

	/// <inheritdoc />
	public void TabChanged(NVHTab oldTab, NVHTab newTab) { }

	/// <summary>
	/// Unsubscribes each gearing step from the tach controller before disposing it, then empties
	/// the list so a later GetWizardStages starts with no steps. The view's own TachInputChanged
	/// handler stays attached until Dispose.
	/// </summary>
	public void DisposeWizardStages()
	{
		foreach (var stage in _wizardStages)
		{
			if (_tachController is not null && stage is GearingStageStep gearingStage)
			{
				gearingStage.UnsubscribeFromTach(_tachController);
			}

			stage.Dispose();
		}

		_wizardStages.Clear();
	}

	/// <summary>
	/// Selects the powertrain from the host.
	/// </summary>
	public void SelectPowertrain(IPowertrain powertrain)
	{
		var viewModel = GetViewModel();
		if (viewModel is null)
		{
			return;
		}

		// LoadPowertrain updates the view model; any PropertyChanged events it raises reach this
		// view through OnViewModelPropertyChanged.
		viewModel.LoadPowertrain(powertrain);
	}

	/// <summary>
	/// Enables vibration entries by type and order; entries of any other type are left as they are.
	/// WheelVibration and PropshaftVibration2 get Enabled assigned outright, so they can also be
	/// switched off. EngineOrderVibration entries are only ever set to true here, so an enable from
	/// an earlier pass persists.
	/// </summary>
	private static void UpdateVibrations(IEnumerable<Vibration> vibrations, EngineConfiguration configuration, int cylinderCount)
	{
		foreach (var vibration in vibrations)
		{
			if (vibration is WheelVibration)
			{
				// Enabled exactly when Order is at most 7. For example, Order 7 gives 7 > 7 ==
				// false, which is true, so the entry is enabled; Order 8 gives false.
				vibration.Enabled = vibration.Order > 7 == false;
				continue;
			}

			if (vibration is PropshaftVibration2)
			{
				// Strictly below 7, so Order 7 is disabled here although it stays enabled for
				// wheel vibrations.
				vibration.Enabled = vibration.Order < 7;
				continue;
			}

			if (vibration is EngineOrderVibration)
			{
				// The float divisor keeps the fraction. For example, 4 cylinders gives 0.8f, so
				// orders 0.8, 0 and 1 are enabled, whereas integer 4 / 5 would give 0.
				var wheelTurnOrder = cylinderCount / 5f;
				if (vibration.Order == wheelTurnOrder || vibration.Order == 0 || vibration.Order == 1)
				{
					vibration.Enabled = true;
				}

				// V engines add orders on top of the checks above: 8 cylinders add order 5, 6
				// cylinders add orders 5 and 15, and other counts add nothing.
				if (configuration == EngineConfiguration.VConfiguration)
				{
					if (cylinderCount == 8)
					{
						if (vibration.Order == 5)
						{
							vibration.Enabled = true;
						}
					}

					if (cylinderCount == 6)
					{
						if (vibration.Order == 5 || vibration.Order == 15)
						{
							vibration.Enabled = true;
						}
					}
				}
			}
		}
	}

	private void OnTachController_TachControllerSetupChanged(object? sender, EventArgs e)
	{
		// Events whose sender is not an ITachController are ignored; otherwise the controller's
		// input type is copied into the view model.
		if (sender is not ITachController tachController) { return; }

		var viewModel = GetViewModel();
		if (viewModel is null)
		{
			return;
		}

		viewModel.TachometerInputType = tachController.TachometerInputType;
	}

	/// <summary>
	/// Checks the radio button that matches the drive type, and WinForms unchecks the other buttons
	/// in the same container. Unknown values are logged and leave the buttons unchanged.
	/// </summary>
	private void UpdateTransmissionTypeBindings(TransmissionDriveType drivetype)
	{
		switch (drivetype)
		{
			case TransmissionDriveType.FrontWheelDrive:
				_frontWheelDriveButton.Checked = true;
				break;
			case TransmissionDriveType.RearWheelDrive:
				_rearWheelDriveButton.Checked = true;
				break;
			case TransmissionDriveType.AllWheelDrive:
				_allWheelDriveButton.Checked = true;
				break;
			case TransmissionDriveType.FourWheelDrive:
				_fourWheelDriveButton.Checked = true;
				break;
			default:
				Tracer.WriteError($"Invalid WhichEnds value! {GetViewModel()?.TransmissionDriveType}");
				break;
		}
	}

	/// <summary>
	/// The four watched properties each refresh their own controls. For every property name,
	/// watched or not, the vibration pass then runs with the active engine's configuration and
	/// cylinder count.
	/// </summary>
	private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (GetViewModel() is null)
		{
			return;
		}

		if (e.PropertyName == MemberTools<PowertrainEditorViewModel>.GetMemberName(x => x.TransmissionDriveType))
		{
			// When this change comes from a button click, the CheckedChanged write-back assigns
			// the value the model already holds.
			UpdateTransmissionTypeBindings(GetViewModel()!.TransmissionDriveType);
			_tableLayoutPanel23.BackgroundImage = GetViewModel()!.TransmissionDriveType.GetImage(GetViewModel()!.EnginePosition);
		}
		else if (e.PropertyName == MemberTools<PowertrainEditorViewModel>.GetMemberName(x => x.RearDifferentialRatioVisible))
		{
			_rearDiffRatioTable.Visible = GetViewModel()!.RearDifferentialRatioVisible;
		}
		else if (e.PropertyName == MemberTools<PowertrainEditorViewModel>.GetMemberName(x => x.FinalDriveRatioVisible))
		{
			_finalDriveRatioTable.Visible = GetViewModel()!.FinalDriveRatioVisible;
		}
		else if (e.PropertyName == MemberTools<PowertrainEditorViewModel>.GetMemberName(x => x.EnginePosition))
		{
			// Engine position moves the tire editors and, together with drive type, picks the
			// background image.
			SetEnginePosition(GetViewModel()!.EnginePosition);
			_tableLayoutPanel23.BackgroundImage = GetViewModel()!.TransmissionDriveType.GetImage(GetViewModel()!.EnginePosition);
		}

		// This also runs for unrelated property names, such as a ratio edit through the bindings.
		UpdateVibrations(_vibrationController.AllVibrations(), GetViewModel()!.ActivePowertrain.Engine.Configuration, GetViewModel()!.ActivePowertrain.Engine.CylinderCount);
	}

	/// <summary>
	/// Front puts the front tire editor in column 1, anchored bottom-left, and the rear one in
	/// column 5 on the right. Every other value swaps them, so any position that isn't Front gets
	/// the rear layout. Layout is suspended around the moves and performed once at the end.
	/// </summary>
	private void SetEnginePosition(EnginePosition position)
	{
		SuspendLayout();
		// Visibility is refreshed from the OEM switch on every call, not only at construction.
		_carPicture.Visible = _oemFeatures.EnableEnginePosition;

		if (position == EnginePosition.Front)
		{
			_carPicture.Image = NoiseVibrationHarshness.Properties.Resources.Front_TravelDirection;

			_tableLayoutPanel23.SetColumn(_frontTireEditorView, 1);
			_frontTireEditorView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			_frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.TopLeft;

			_tableLayoutPanel23.SetColumn(_rearTireEditorView, 5);
			_rearTireEditorView.Anchor = AnchorStyles.Right;
			_rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;
		}
		else
		{
			_carPicture.Image = NoiseVibrationHarshness.Properties.Resources.Rear_TravelDirection;

			_tableLayoutPanel23.SetColumn(_frontTireEditorView, 5);
			_frontTireEditorView.Anchor = AnchorStyles.Right;
			_frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;

			_tableLayoutPanel23.SetColumn(_rearTireEditorView, 1);
			_rearTireEditorView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			_rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		}

		PerformLayout();
		ResumeLayout();
	}

	/// <summary>
	/// Shared CheckedChanged handler of the four drive buttons. A selection raises the event on
	/// both the button losing its check and the one gaining it, and only the checked one passes the
	/// guard. Its Tag, set in SetupBindings, carries the enum value written to the view model.
	/// </summary>
	private void DriveTranmissionTypeButton_CheckedChanged(object? sender, EventArgs e)
	{
		if (sender is not RadioButton rb)
		{
			return;
		}
		else
		{
			if (!rb.Checked)
			{
				return;
			}
		}

		TransmissionDriveType type;

		// A button without a TransmissionDriveType tag is ignored.
		if (rb.Tag is TransmissionDriveType wt)
		{
			type = wt;
			var viewModel = GetViewModel();
			if (viewModel is null)
			{
				return;
			}

			viewModel.TransmissionDriveType = type;
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// The dialog works on objects built from the active transmission and pulley values. Only an OK
	/// result passes them to CopyFrom on the active powertrain; any other result leaves the
	/// powertrain as it was.
	/// </summary>
	private void OnShowBasicDatabase(object? sender, EventArgs e)
	{
		if (GetViewModel() is null) { return; }

		var transmission = new Transmission(GetViewModel()!.ActivePowertrain.Transmission);
		var pulleyValues = new PulleyValues(GetViewModel()!.ActivePowertrain.Engine.PulleyValues);

		// The using declaration disposes the dialog when the method returns, whatever result it
		// gave.
		using var popup = new BasicDatabasePopup(transmission, pulleyValues, _oemFeatures);

		if (popup.ShowDialog(this) == DialogResult.OK)
		{
			GetViewModel()!.ActivePowertrain.Transmission.CopyFrom(transmission);
			GetViewModel()!.ActivePowertrain.Engine.PulleyValues.CopyFrom(pulleyValues);
		}
	}

	/// <summary>
	/// Unhooks the tach handler so the controller stops calling this view. It then disposes the
	/// container holding the error provider, group box and binding source. base.Dispose disposes
	/// the child controls and raises Disposed, which runs OnDisposed.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (_tachController is not null)
			{
				_tachController.TachInputChanged -= OnTachController_TachControllerSetupChanged;
			}

			_components?.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates every control first, then suspends init and layout on each, then sets properties,
	/// bindings and handlers. Finally it resumes everything in one pass. Components created with
	/// _components are disposed through that container in Dispose.
	/// </summary>
	private void SetupBindings()
	{
		_components = new Container();

		_errorProvider = new ErrorProvider(_components);
		_groupBoxVehicleDetails = new GroupBoxDoubleBuffered(_components);

		_vehicleDetailsStagePanel = new TableLayoutPanel();
		_tableLayoutPanel23 = new TableLayoutPanel();

		_engineEditorView = new EngineEditorView();
		_rearTireEditorView = new TireEditorView();
		_rearDiffRatioTable = new TableLayoutPanel();
		_rearDiffRatioDecimalUpDown = new NumericUpDown();
		_bindingSource = new BindingSource(_components);
		_differentialRatioLabel = new Label();
		_finalDriveRatioTable = new TableLayoutPanel();
		_finalDriveRatioDecimalUpDown = new NumericUpDown();
		_finalDriveRatioLabel = new Label();
		_carPicture = new PictureBox();
		_frontTireEditorView = new TireEditorView();
		_driveTypeEditorTable = new TableLayoutPanel();
		_frontWheelDriveButton = new RadioButton();
		_rearWheelDriveButton = new RadioButton();
		_allWheelDriveButton = new RadioButton();
		_fourWheelDriveButton = new RadioButton();
		_tireTurnCorrectionFactorDecimalUpDown = new NumericUpDown();
		_tireTurnCorrectionFactorLabel = new Label();
		_showBasicDatabaseTable = new TableLayoutPanel();
		_showBasicDatabaseButton = new Button();

		((System.ComponentModel.ISupportInitialize)_errorProvider).BeginInit();
		_groupBoxVehicleDetails.SuspendLayout();
		_vehicleDetailsStagePanel.SuspendLayout();
		_tableLayoutPanel23.SuspendLayout();
		_rearDiffRatioTable.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)_rearDiffRatioDecimalUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)_bindingSource).BeginInit();
		_finalDriveRatioTable.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)_finalDriveRatioDecimalUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)_carPicture).BeginInit();
		_driveTypeEditorTable.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)_tireTurnCorrectionFactorDecimalUpDown).BeginInit();
		_showBasicDatabaseTable.SuspendLayout();
		// Layout stays suspended until the matching ResumeLayout(false) calls at the end, so the
		// many property assignments below trigger no layout in between.
		SuspendLayout();
		// 
		// _errorProvider
		// 
		_errorProvider.ContainerControl = this;
		// 
		// _groupBoxVehicleDetails
		// 
		_groupBoxVehicleDetails.Controls.Add(_vehicleDetailsStagePanel);
		_groupBoxVehicleDetails.Location = new System.Drawing.Point(41, 92);
		_groupBoxVehicleDetails.Margin = new Padding(4);
		_groupBoxVehicleDetails.Name = "_groupBoxVehicleDetails";
		_groupBoxVehicleDetails.Padding = new Padding(4);
		_groupBoxVehicleDetails.Size = new System.Drawing.Size(258, 259);
		_groupBoxVehicleDetails.TabIndex = 157;
		_groupBoxVehicleDetails.TabStop = false;
		// Replaced by the localized text in ApplyLocalizedTexts, which runs right after this
		// method.
		_groupBoxVehicleDetails.Text = "Vehicle Details";
		// 
		// _vehicleDetailsStagePanel
		// 
		_vehicleDetailsStagePanel.ColumnCount = 4;
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 16F));
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 17F));
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 17F));
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle());
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 17F));
		_vehicleDetailsStagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 18F));
		// Controls.Add takes the column and then the row, so the diagram panel sits in column 1,
		// row 2; SetColumnSpan below widens it to three columns.
		_vehicleDetailsStagePanel.Controls.Add(_tableLayoutPanel23, 1, 2);
		_vehicleDetailsStagePanel.Controls.Add(_driveTypeEditorTable, 1, 0);
		_vehicleDetailsStagePanel.Controls.Add(_tireTurnCorrectionFactorDecimalUpDown, 3, 3);
		_vehicleDetailsStagePanel.Controls.Add(_tireTurnCorrectionFactorLabel, 2, 3);
		_vehicleDetailsStagePanel.Controls.Add(_showBasicDatabaseTable, 3, 0);
		_vehicleDetailsStagePanel.Dock = DockStyle.Fill;
		_vehicleDetailsStagePanel.Location = new System.Drawing.Point(4, 46);
		_vehicleDetailsStagePanel.Margin = new Padding(4);
		_vehicleDetailsStagePanel.Name = "_vehicleDetailsStagePanel";
		_vehicleDetailsStagePanel.RowCount = 5;
		_vehicleDetailsStagePanel.RowStyles.Add(new RowStyle());
		_vehicleDetailsStagePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 19F));
		_vehicleDetailsStagePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
		_vehicleDetailsStagePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 21F));
		_vehicleDetailsStagePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 21F));
		_vehicleDetailsStagePanel.Size = new System.Drawing.Size(260, 261);
		_vehicleDetailsStagePanel.TabIndex = 41;
		// 
		// _tableLayoutPanel23
		// 
		_tableLayoutPanel23.BackgroundImage = NoiseVibrationHarshness.Properties.Images.RWD;
		_tableLayoutPanel23.BackgroundImageLayout = ImageLayout.Zoom;
		_tableLayoutPanel23.ColumnCount = 6;
		_vehicleDetailsStagePanel.SetColumnSpan(_tableLayoutPanel23, 3);
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22F));
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 23F));
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24F));
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 26F));
		_tableLayoutPanel23.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 27F));
		_tableLayoutPanel23.Controls.Add(_engineEditorView, 0, 0);
		_tableLayoutPanel23.Controls.Add(_rearTireEditorView, 5, 1);
		_tableLayoutPanel23.Controls.Add(_rearDiffRatioTable, 4, 0);
		_tableLayoutPanel23.Controls.Add(_finalDriveRatioTable, 0, 1);
		_tableLayoutPanel23.Controls.Add(_carPicture, 3, 1);
		// Front tire in column 1 and rear tire in column 5 match the Front layout;
		// SetEnginePosition moves both again as needed.
		_tableLayoutPanel23.Controls.Add(_frontTireEditorView, 1, 1);
		_tableLayoutPanel23.Dock = DockStyle.Fill;
		_tableLayoutPanel23.Location = new System.Drawing.Point(141, 262);
		_tableLayoutPanel23.Margin = new Padding(0, 11, 0, 0);
		_tableLayoutPanel23.Name = "_tableLayoutPanel23";
		_tableLayoutPanel23.RowCount = 2;
		_tableLayoutPanel23.RowStyles.Add(new RowStyle(SizeType.Percent, 28F));
		_tableLayoutPanel23.RowStyles.Add(new RowStyle(SizeType.Percent, 28F));
		_tableLayoutPanel23.RowStyles.Add(new RowStyle(SizeType.Absolute, 19F));
		_tableLayoutPanel23.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
		_tableLayoutPanel23.Size = new System.Drawing.Size(263, 264);
		_tableLayoutPanel23.TabIndex = 92;
		// 
		// _engineEditorView
		// 
		_engineEditorView.BackColor = System.Drawing.Color.Transparent;
		_tableLayoutPanel23.SetColumnSpan(_engineEditorView, 4);
		_engineEditorView.Location = new System.Drawing.Point(4, 4);
		_engineEditorView.Margin = new Padding(4, 4, 4, 4);
		_engineEditorView.Name = "_engineEditorView";
		_engineEditorView.Size = new System.Drawing.Size(254, 255);
		_engineEditorView.TabIndex = 92;
		_engineEditorView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// _rearTireEditorView
		// 
		_rearTireEditorView.Anchor = AnchorStyles.Right;
		_rearTireEditorView.AutoSize = true;
		_rearTireEditorView.BackColor = System.Drawing.Color.Transparent;
		// IsRear is the only setting that tells the two TireEditorView instances apart in this
		// setup.
		_rearTireEditorView.IsRear = true;
		_rearTireEditorView.Location = new System.Drawing.Point(265, 266);
		_rearTireEditorView.Margin = new Padding(4, 4, 4, 4);
		_rearTireEditorView.Name = "_tireEditorRightRightSide";
		_rearTireEditorView.ReadOnly = false;
		_rearTireEditorView.Size = new System.Drawing.Size(267, 268);
		_rearTireEditorView.TabIndex = 92;
		_rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;
		// 
		// _rearDiffRatioTable
		// 
		_rearDiffRatioTable.AutoSize = true;
		_rearDiffRatioTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		_rearDiffRatioTable.BackColor = System.Drawing.Color.Transparent;
		_rearDiffRatioTable.ColumnCount = 1;
		_tableLayoutPanel23.SetColumnSpan(_rearDiffRatioTable, 2);
		_rearDiffRatioTable.ColumnStyles.Add(new ColumnStyle());
		_rearDiffRatioTable.Controls.Add(_rearDiffRatioDecimalUpDown, 0, 1);
		_rearDiffRatioTable.Controls.Add(_differentialRatioLabel, 0, 0);
		_rearDiffRatioTable.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
		_rearDiffRatioTable.Location = new System.Drawing.Point(269, 122);
		_rearDiffRatioTable.Margin = new Padding(4, 122, 4, 4);
		_rearDiffRatioTable.Name = "_rearDiffRatioTable";
		_rearDiffRatioTable.RowCount = 2;
		_rearDiffRatioTable.RowStyles.Add(new RowStyle());
		_rearDiffRatioTable.RowStyles.Add(new RowStyle());
		_rearDiffRatioTable.Size = new System.Drawing.Size(270, 208);
		_rearDiffRatioTable.TabIndex = 193;
		// Stays hidden until SetViewModel, or a change of RearDifferentialRatioVisible, sets
		// Visible from the view model.
		_rearDiffRatioTable.Visible = false;
		// 
		// _rearDiffRatioDecimalUpDown
		// 
		_rearDiffRatioDecimalUpDown.DataBindings.Add(new Binding("Value", _bindingSource, nameof(PowertrainEditorViewModel.DifferentialRatio), true));
		_rearDiffRatioDecimalUpDown.DecimalPlaces = 2;
		_rearDiffRatioDecimalUpDown.Dock = DockStyle.Left;
		_rearDiffRatioDecimalUpDown.Location = new System.Drawing.Point(4, 158);
		_rearDiffRatioDecimalUpDown.Margin = new Padding(4);
		_rearDiffRatioDecimalUpDown.Name = "_rearDiffRatioDecimalUpDown";
		_rearDiffRatioDecimalUpDown.Size = new System.Drawing.Size(20, 32);
		_rearDiffRatioDecimalUpDown.TabIndex = 46;
		_rearDiffRatioDecimalUpDown.TextAlign = HorizontalAlignment.Right;
		// 
		// _bindingSource
		// 
		_bindingSource.DataSource = typeof(PowertrainEditorViewModel);
		// 
		// _differentialRatioLabel
		// 
		_differentialRatioLabel.AutoSize = true;
		_differentialRatioLabel.BackColor = System.Drawing.Color.Transparent;
		_differentialRatioLabel.Dock = DockStyle.Left;
		_differentialRatioLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
		_differentialRatioLabel.ImeMode = ImeMode.NoControl;
		_differentialRatioLabel.Location = new System.Drawing.Point(4, 0);
		_differentialRatioLabel.Margin = new Padding(4, 0, 4, 0);
		_differentialRatioLabel.Name = "_differentialRatioLabel";
		_differentialRatioLabel.Size = new System.Drawing.Size(271, 22);
		_differentialRatioLabel.TabIndex = 41;
		_differentialRatioLabel.Text = "Differential Ratio:";
		// 
		// _finalDriveRatioTable
		// 
		_finalDriveRatioTable.AutoSize = true;
		_finalDriveRatioTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		_finalDriveRatioTable.BackColor = System.Drawing.Color.Transparent;
		_finalDriveRatioTable.ColumnCount = 1;
		_finalDriveRatioTable.ColumnStyles.Add(new ColumnStyle());
		_finalDriveRatioTable.Controls.Add(_finalDriveRatioDecimalUpDown, 0, 1);
		_finalDriveRatioTable.Controls.Add(_finalDriveRatioLabel, 0, 0);
		_finalDriveRatioTable.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
		_finalDriveRatioTable.Location = new System.Drawing.Point(4, 33);
		_finalDriveRatioTable.Margin = new Padding(4, 122, 4, 4);
		_finalDriveRatioTable.Name = "_finalDriveRatioTable";
		_finalDriveRatioTable.RowCount = 2;
		_finalDriveRatioTable.RowStyles.Add(new RowStyle());
		_finalDriveRatioTable.RowStyles.Add(new RowStyle());
		_finalDriveRatioTable.Size = new System.Drawing.Size(272, 208);
		_finalDriveRatioTable.TabIndex = 27;
		// Hidden until the view model's FinalDriveRatioVisible says otherwise.
		_finalDriveRatioTable.Visible = false;
		// 
		// _finalDriveRatioDecimalUpDown
		// 
		_finalDriveRatioDecimalUpDown.DataBindings.Add(new Binding("Value", _bindingSource, nameof(PowertrainEditorViewModel.FinalDriveRatio), true));
		_finalDriveRatioDecimalUpDown.DecimalPlaces = 2;
		_finalDriveRatioDecimalUpDown.Dock = DockStyle.Left;
		_finalDriveRatioDecimalUpDown.Location = new System.Drawing.Point(4, 158);
		_finalDriveRatioDecimalUpDown.Margin = new Padding(4);
		_finalDriveRatioDecimalUpDown.Name = "_finalDriveRatioDecimalUpDown";
		_finalDriveRatioDecimalUpDown.Size = new System.Drawing.Size(273, 32);
		_finalDriveRatioDecimalUpDown.TabIndex = 46;
		_finalDriveRatioDecimalUpDown.TextAlign = HorizontalAlignment.Right;
		// 
		// _finalDriveRatioLabel
		// 
		_finalDriveRatioLabel.AutoSize = true;
		_finalDriveRatioLabel.BackColor = System.Drawing.Color.Transparent;
		_finalDriveRatioLabel.Dock = DockStyle.Left;
		_finalDriveRatioLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
		_finalDriveRatioLabel.ImeMode = ImeMode.NoControl;
		_finalDriveRatioLabel.Location = new System.Drawing.Point(4, 0);
		_finalDriveRatioLabel.Margin = new Padding(4, 0, 4, 0);
		_finalDriveRatioLabel.Name = "_finalDriveRatioLabel";
		_finalDriveRatioLabel.Size = new System.Drawing.Size(237, 22);
		_finalDriveRatioLabel.TabIndex = 41;
		_finalDriveRatioLabel.Text = "Final Drive Ratio:";
		// 
		// _carPicture
		// 
		_carPicture.BackColor = System.Drawing.Color.Transparent;
		_tableLayoutPanel23.SetColumnSpan(_carPicture, 2);
		_carPicture.Image = NoiseVibrationHarshness.Properties.Resources.Front_TravelDirection;
		_carPicture.ImeMode = ImeMode.NoControl;
		_carPicture.Location = new System.Drawing.Point(274, 50);
		_carPicture.Margin = new Padding(2);
		_carPicture.Name = "_carPicture";
		_carPicture.Size = new System.Drawing.Size(38, 275);
		_carPicture.SizeMode = PictureBoxSizeMode.StretchImage;
		_carPicture.TabIndex = 276;
		_carPicture.TabStop = false;
		// 
		// _frontTireEditorView
		// 
		_frontTireEditorView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		_frontTireEditorView.AutoSize = true;
		_frontTireEditorView.BackColor = System.Drawing.Color.Transparent;
		_frontTireEditorView.IsRear = false;
		_frontTireEditorView.Location = new System.Drawing.Point(232, 277);
		_frontTireEditorView.Margin = new Padding(4, 4, 4, 4);
		_frontTireEditorView.Name = "_tireEditorLeftFrontSide";
		_frontTireEditorView.ReadOnly = false;
		_frontTireEditorView.Size = new System.Drawing.Size(278, 268);
		_frontTireEditorView.TabIndex = 92;
		_frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		// 
		// _driveTypeEditorTable
		// 
		_driveTypeEditorTable.ColumnCount = 4;
		_vehicleDetailsStagePanel.SetColumnSpan(_driveTypeEditorTable, 2);
		_driveTypeEditorTable.ColumnStyles.Add(new ColumnStyle());
		_driveTypeEditorTable.ColumnStyles.Add(new ColumnStyle());
		_driveTypeEditorTable.ColumnStyles.Add(new ColumnStyle());
		_driveTypeEditorTable.ColumnStyles.Add(new ColumnStyle());
		_driveTypeEditorTable.Controls.Add(_frontWheelDriveButton, 0, 0);
		_driveTypeEditorTable.Controls.Add(_rearWheelDriveButton, 1, 0);
		_driveTypeEditorTable.Controls.Add(_allWheelDriveButton, 2, 0);
		_driveTypeEditorTable.Controls.Add(_fourWheelDriveButton, 3, 0);
		_driveTypeEditorTable.Dock = DockStyle.Fill;
		_driveTypeEditorTable.Location = new System.Drawing.Point(141, 0);
		_driveTypeEditorTable.Margin = new Padding(0);
		_driveTypeEditorTable.Name = "_driveTypeEditorTable";
		_driveTypeEditorTable.RowCount = 1;
		_driveTypeEditorTable.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
		_driveTypeEditorTable.Size = new System.Drawing.Size(279, 280);
		_driveTypeEditorTable.TabIndex = 281;
		// 
		// _frontWheelDriveButton
		// 
		_frontWheelDriveButton.Appearance = Appearance.Button;
		_frontWheelDriveButton.AutoSize = true;
		_frontWheelDriveButton.ImeMode = ImeMode.NoControl;
		_frontWheelDriveButton.Location = new System.Drawing.Point(4, 4);
		_frontWheelDriveButton.Margin = new Padding(4);
		_frontWheelDriveButton.Name = "_driveTranmissionFwd";
		_frontWheelDriveButton.Size = new System.Drawing.Size(108, 169);
		_frontWheelDriveButton.TabIndex = 276;
		_frontWheelDriveButton.TabStop = true;
		// Each button's Tag holds the drive type that the shared CheckedChanged handler writes to
		// the view model.
		_frontWheelDriveButton.Tag = TransmissionDriveType.FrontWheelDrive;
		_frontWheelDriveButton.Text = "FWD";
		_frontWheelDriveButton.UseVisualStyleBackColor = true;
		_frontWheelDriveButton.CheckedChanged += DriveTranmissionTypeButton_CheckedChanged;
		// 
		// _rearWheelDriveButton
		// 
		_rearWheelDriveButton.Appearance = Appearance.Button;
		_rearWheelDriveButton.AutoSize = true;
		_rearWheelDriveButton.ImeMode = ImeMode.NoControl;
		_rearWheelDriveButton.Location = new System.Drawing.Point(225, 4);
		_rearWheelDriveButton.Margin = new Padding(4);
		_rearWheelDriveButton.Name = "_driveTranmissionRwd";
		_rearWheelDriveButton.Size = new System.Drawing.Size(31, 169);
		_rearWheelDriveButton.TabIndex = 226;
		_rearWheelDriveButton.TabStop = true;
		_rearWheelDriveButton.Tag = TransmissionDriveType.RearWheelDrive;
		_rearWheelDriveButton.Text = "RWD";
		_rearWheelDriveButton.UseVisualStyleBackColor = true;
		_rearWheelDriveButton.CheckedChanged += DriveTranmissionTypeButton_CheckedChanged;
		// 
		// _allWheelDriveButton
		// 
		_allWheelDriveButton.Appearance = Appearance.Button;
		_allWheelDriveButton.AutoSize = true;
		_allWheelDriveButton.ImeMode = ImeMode.NoControl;
		_allWheelDriveButton.Location = new System.Drawing.Point(262, 4);
		_allWheelDriveButton.Margin = new Padding(4);
		_allWheelDriveButton.Name = "_driveTranmissionAwd";
		_allWheelDriveButton.Size = new System.Drawing.Size(204, 169);
		_allWheelDriveButton.TabIndex = 42;
		_allWheelDriveButton.TabStop = true;
		_allWheelDriveButton.Tag = TransmissionDriveType.AllWheelDrive;
		_allWheelDriveButton.Text = "AWD";
		_allWheelDriveButton.UseVisualStyleBackColor = true;
		_allWheelDriveButton.CheckedChanged += DriveTranmissionTypeButton_CheckedChanged;
		// 
		// _fourWheelDriveButton
		// 
		_fourWheelDriveButton.Appearance = Appearance.Button;
		_fourWheelDriveButton.AutoSize = true;
		_fourWheelDriveButton.ImeMode = ImeMode.NoControl;
		_fourWheelDriveButton.Location = new System.Drawing.Point(282, 4);
		_fourWheelDriveButton.Margin = new Padding(4);
		_fourWheelDriveButton.Name = "_driveTransmission4wd";
		_fourWheelDriveButton.Size = new System.Drawing.Size(208, 169);
		_fourWheelDriveButton.TabIndex = 283;
		_fourWheelDriveButton.TabStop = true;
		_fourWheelDriveButton.Tag = TransmissionDriveType.FourWheelDrive;
		_fourWheelDriveButton.Text = "4WD";
		_fourWheelDriveButton.UseVisualStyleBackColor = true;
		_fourWheelDriveButton.CheckedChanged += DriveTranmissionTypeButton_CheckedChanged;
		// 
		// _tireTurnCorrectionFactorDecimalUpDown
		// 
		_tireTurnCorrectionFactorDecimalUpDown.Anchor = AnchorStyles.Left;
		// Bound to TireCorrectionFactor with formatting enabled, like the ratio fields.
		_tireTurnCorrectionFactorDecimalUpDown.DataBindings.Add(new Binding("Value", _bindingSource, nameof(PowertrainEditorViewModel.TireCorrectionFactor), true));
		_tireTurnCorrectionFactorDecimalUpDown.DecimalPlaces = 3;
		// The decimal(int[]) constructor takes low, mid, high and flags. Flags 196608 is scale 3
		// in bits 16 to 23, so this is 1 / 1000 = 0.001, matching the three decimal places.
		_tireTurnCorrectionFactorDecimalUpDown.Increment = new decimal(new int[] { 1, 0, 0, 196608 });
		_tireTurnCorrectionFactorDecimalUpDown.Location = new System.Drawing.Point(285, 286);
		_tireTurnCorrectionFactorDecimalUpDown.Margin = new Padding(4);
		// Scale 1 (65536) makes this maximum 9.2 and the minimum below 0.5.
		_tireTurnCorrectionFactorDecimalUpDown.Maximum = new decimal(new int[] { 92, 0, 0, 65536 });
		_tireTurnCorrectionFactorDecimalUpDown.Minimum = new decimal(new int[] { 5, 0, 0, 65536 });
		_tireTurnCorrectionFactorDecimalUpDown.Name = "_engineDecimalUpDown";
		_tireTurnCorrectionFactorDecimalUpDown.Size = new System.Drawing.Size(287, 32);
		_tireTurnCorrectionFactorDecimalUpDown.TabIndex = 1;
		// 1000 at scale 3 is 1.000, inside the 0.5 to 9.2 range; the binding supplies the real
		// value once a view model is attached.
		_tireTurnCorrectionFactorDecimalUpDown.Value = new decimal(new int[] { 1000, 0, 0, 196608 });
		// 
		// _tireTurnCorrectionFactorLabel
		// 
		_tireTurnCorrectionFactorLabel.Anchor = AnchorStyles.Right;
		_tireTurnCorrectionFactorLabel.AutoSize = true;
		_tireTurnCorrectionFactorLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
		_tireTurnCorrectionFactorLabel.ImeMode = ImeMode.NoControl;
		_tireTurnCorrectionFactorLabel.Location = new System.Drawing.Point(288, 289);
		_tireTurnCorrectionFactorLabel.Margin = new Padding(4, 0, 4, 0);
		_tireTurnCorrectionFactorLabel.Name = "_engineDecimalUpDownLabel";
		_tireTurnCorrectionFactorLabel.Size = new System.Drawing.Size(290, 22);
		_tireTurnCorrectionFactorLabel.TabIndex = 103;
		// Replaced by the localized tire correction text in ApplyLocalizedTexts.
		_tireTurnCorrectionFactorLabel.Text = "Idle speed (RPM):";
		// 
		// _showBasicDatabaseTable
		// 
		_showBasicDatabaseTable.AutoSize = true;
		_showBasicDatabaseTable.ColumnCount = 2;
		_showBasicDatabaseTable.ColumnStyles.Add(new ColumnStyle());
		_showBasicDatabaseTable.ColumnStyles.Add(new ColumnStyle());
		_showBasicDatabaseTable.Controls.Add(_showBasicDatabaseButton, 0, 0);
		_showBasicDatabaseTable.Location = new System.Drawing.Point(285, 4);
		_showBasicDatabaseTable.Margin = new Padding(4);
		_showBasicDatabaseTable.Name = "_showBasicDatabaseTable";
		_showBasicDatabaseTable.RowCount = 1;
		_showBasicDatabaseTable.RowStyles.Add(new RowStyle());
		_showBasicDatabaseTable.Size = new System.Drawing.Size(291, 225);
		_showBasicDatabaseTable.TabIndex = 292;
		// 
		// _showBasicDatabaseButton
		// 
		_showBasicDatabaseButton.ImeMode = ImeMode.NoControl;
		_showBasicDatabaseButton.Location = new System.Drawing.Point(4, 4);
		_showBasicDatabaseButton.Margin = new Padding(4);
		_showBasicDatabaseButton.Name = "_showBasicDatabaseButton";
		_showBasicDatabaseButton.Size = new System.Drawing.Size(17, 153);
		_showBasicDatabaseButton.TabIndex = 225;
		_showBasicDatabaseButton.Text = "➡";
		_showBasicDatabaseButton.UseVisualStyleBackColor = true;
		// Hidden by default; the constructor then sets visibility from AllowAdvancedConfiguration.
		_showBasicDatabaseButton.Visible = false;
		_showBasicDatabaseButton.Click += OnShowBasicDatabase;
		// 
		// PowertrainEditorView
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(11F, 22F);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(_groupBoxVehicleDetails);
		Margin = new Padding(4);
		Name = "PowertrainEditorView";
		Size = new System.Drawing.Size(293, 294);
		((System.ComponentModel.ISupportInitialize)_errorProvider).EndInit();
		_groupBoxVehicleDetails.ResumeLayout(false);
		_vehicleDetailsStagePanel.ResumeLayout(false);
		_vehicleDetailsStagePanel.PerformLayout();
		_tableLayoutPanel23.ResumeLayout(false);
		_tableLayoutPanel23.PerformLayout();
		_rearDiffRatioTable.ResumeLayout(false);
		_rearDiffRatioTable.PerformLayout();
		((System.ComponentModel.ISupportInitialize)_rearDiffRatioDecimalUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)_bindingSource).EndInit();
		_finalDriveRatioTable.ResumeLayout(false);
		_finalDriveRatioTable.PerformLayout();
		((System.ComponentModel.ISupportInitialize)_finalDriveRatioDecimalUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)_carPicture).EndInit();
		_driveTypeEditorTable.ResumeLayout(false);
		_driveTypeEditorTable.PerformLayout();
		((System.ComponentModel.ISupportInitialize)_tireTurnCorrectionFactorDecimalUpDown).EndInit();
		_showBasicDatabaseTable.ResumeLayout(false);
		_showBasicDatabaseTable.PerformLayout();
		// Each panel resumes with ResumeLayout(false) and is then laid out explicitly, so layout
		// happens once per panel after all settings are in place.
		ResumeLayout(false);
	}

	#region Fields

	/// <summary>
	/// Steps handed out by GetWizardStages; DisposeWizardStages disposes them and clears the list.
	/// </summary>
	private readonly List<BaseStep> _wizardStages = new();
	/// <summary>
	/// Null until GetWizardStages runs, in which case Dispose and DisposeWizardStages skip the
	/// unsubscribe.
	/// </summary>
	private ITachController? _tachController;
	/// <summary>
	/// Null after OnDisposed or SetViewModel(null); the public methods and handlers then do
	/// nothing.
	/// </summary>
	private PowertrainEditorViewModel? _viewModel;
	/// <summary>
	/// Created in SetupBindings as owner of the error provider, group box and binding source, and
	/// disposed in Dispose.
	/// </summary>
	private IContainer? _components;

	private GroupBoxDoubleBuffered? _groupBoxVehicleDetails;
	private ErrorProvider? _errorProvider;
	private NumericUpDown? _tireTurnCorrectionFactorDecimalUpDown;
	private Label? _tireTurnCorrectionFactorLabel;
	private RadioButton? _rearWheelDriveButton;
	private RadioButton? _frontWheelDriveButton;
	private TableLayoutPanel? _vehicleDetailsStagePanel;
	private TableLayoutPanel? _tableLayoutPanel23;
	private TableLayoutPanel? _rearDiffRatioTable;
	private NumericUpDown? _rearDiffRatioDecimalUpDown;
	private Label? _differentialRatioLabel;
	private RadioButton? _allWheelDriveButton;
	private TableLayoutPanel? _driveTypeEditorTable;
	private RadioButton? _fourWheelDriveButton;
	private Button? _showBasicDatabaseButton;
	private TableLayoutPanel? _showBasicDatabaseTable;
	private BindingSource? _bindingSource;
	private TableLayoutPanel? _finalDriveRatioTable;
	private NumericUpDown? _finalDriveRatioDecimalUpDown;
	private Label? _finalDriveRatioLabel;
	private EngineEditorView? _engineEditorView;
	private PictureBox? _carPicture;
	private TireEditorView? _frontTireEditorView;
	private TireEditorView? _rearTireEditorView;
	#endregion
}
