/*
 * A wizard step that edits one gearing stage: the transmission type, the gear count and the ratio
 * of each gear, all held by a GearingStageViewModel. SetViewModel swaps event subscriptions and
 * pushes the view model's current state into the controls. After that, ViewModel_PropertyChanged
 * keeps the controls in step, while combo selections and tach input changes are written back into
 * the view model. Whenever the count or the ratio collection changes, the ratios are copied again
 * from the view model into gearRatioEditor.
 */
using System.ComponentModel;

using System.Diagnostics;

using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;


internal sealed class GearingStageStep : BaseStepNoHelp, IDifferentialStageView
{
   public GearingStageStep(GearingStageViewModel? viewModel, IOemFeatures oemFeatures)
   {
      InitializeComponent();
      this.oemFeatures = oemFeatures;

      Disposed += HandleDisposed;

      InitializePrompts();

      // Set before SetViewModel so that the bound gear count is checked against the analyser limit
      // rather than the designer maximum.
      gearCountUpDown.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;

      // To match prior behavior showing all supported transmission types.
      transTypeComboBox.Items.AddRange(Enum.GetValues<TransmissionGearType>().Cast<object>().ToArray());

      // The combo items must already be present here, because SetViewModel selects the view
      // model's transmission type among them.
      SetViewModel(viewModel);

      // Zero is also the value SetCount uses to fill newly added gears in
      // ViewModel_PropertyChanged.
      gearRatioEditor.MinimumGearRatioValue = 0;
      gearRatioEditor.MaximumGearRatioValue = 20;

      gearHeadingLabel.Font = ratioHeadingLabel.Font = gearRatioDescLabel.Font;
   }

   private GearingStageViewModel? ViewModel => viewModel;

   /// <summary>
   /// Passing null detaches the old view model and leaves the controls as they are. Ratios are
   /// copied before CollectionChanged is hooked, so that initial copy raises no handler.
   /// </summary>
   public void SetViewModel(GearingStageViewModel? viewModel)
   {
      if (this.viewModel != null)
      {
         this.viewModel.PropertyChanged -= ViewModel_PropertyChanged;
         this.viewModel.GearRatios.CollectionChanged -= GearRatios_CollectionChanged;
      }

      this.viewModel = viewModel;
      _bindingSource.DataSource = viewModel;

      if (viewModel != null)
      {
         gearHeadingLabel.Visible = ratioHeadingLabel.Visible = viewModel.GearCount > 0;

         gearCountUpDown.Enabled = viewModel.IsGearCountEditable;

         transTypeComboBox.Enabled = viewModel.IsTransmissionGearTypeEditable;
         // Selecting an item raises SelectedIndexChanged, which writes the same type back to the
         // view model.
         transTypeComboBox.SelectedItem = viewModel.TransmissionGearType;

         optionalStageWarningLabel.Visible = viewModel.OptionalStageWarningVisible;

         viewModel.PropertyChanged += ViewModel_PropertyChanged;

         BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(viewModel.GearRatios.ToArray(), gearRatioEditor.GearRatios);

         viewModel.GearRatios.CollectionChanged += GearRatios_CollectionChanged;
      }
   }

   /// <summary>
   /// Callers pair this with UnsubscribeFromTach; HandleDisposed does not remove this handler.
   /// </summary>
   public void SubscribeToTach(ITachController tachController)
   {
      tachController.TachInputChanged += ConfigureTachOnTachRidersSettingsForm_TachInputChanged;
   }

   public void UnsubscribeFromTach(ITachController tachController)
   {
      tachController.TachInputChanged -= ConfigureTachOnTachRidersSettingsForm_TachInputChanged;
   }

   /// <summary>
   /// Does nothing while no view model is attached, for example after disposal.
   /// </summary>
   public void OnTachInputTypeChanged(TachInputType tachInputType)
   {
      var viewModelRef = ViewModel;
      if (viewModelRef is null)
      {
         return;
      }

      viewModelRef.TachometerInputType = tachInputType;
   }

   private void InitializePrompts()
   {
      _promptLabel.Text = Resources.GearingStageView_EnterTheGearInformation;
      gearRatioDescLabel.Text = Resources.GearingStageView_Gears;
      transmissionTypeDescLabel.Text = Resources.GearingStageView_Type;
      roadSpeedWarningLabel.Text = Resources.GearingStageView_RoadSpeedWarning;
      optionalStageWarningLabel.Text = Resources.GearingStageView_OptionalStage;

      gearRatioEditor.RatioHeadingText = Resources.GearingStageView_Ratio;
      gearRatioEditor.GearHeadingText = Resources.GearingStageView_Gear;
   }

   /// <summary>
   /// The new input type is read from the sender, so events from any other sender are ignored.
   /// </summary>
   private void ConfigureTachOnTachRidersSettingsForm_TachInputChanged(object? sender, EventArgs e)
   {
      if (sender is ITachController controllerFromSignal)
      {
         var viewModel = ViewModel;
         if (viewModel != null)
         {
            viewModel.TachometerInputType = controllerFromSignal.TachometerInputType;
         }
      }
   }
   /// <summary>
   /// Each branch refreshes only the controls tied to the property named in the event.
   /// </summary>
   private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
   {
      Debug.Assert(ViewModel is not null);
      if (ViewModel is null)
      {
         return;
      }

      if (e.PropertyName == nameof(ViewModel.GearCount))
      {
         if (oemFeatures.UseAdvancedPowertrainEditor)
         {
            gearCountUpDown.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;
         }
         else
         {
            // If the view model already holds more gears than the analyser limit, the maximum
            // grows to that count so the value can still be shown, e.g. a count of 12 against a
            // lower limit gives a maximum of 12.
            gearCountUpDown.Maximum = Math.Max(VibrationAnalyser.MaximumNumberOfGearsSupported, ViewModel.GearCount);
         }

         gearHeadingLabel.Visible = ratioHeadingLabel.Visible = ViewModel.GearCount > 0;

         // The editor list is resized first, with new gears filled at the minimum ratio, and then
         // overwritten with the view model's values.
         gearRatioEditor.GearRatios.SetCount(ViewModel.GearCount, gearRatioEditor.MinimumGearRatioValue);

         BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(ViewModel.GearRatios.ToArray(), gearRatioEditor.GearRatios);
      }
      else if (e.PropertyName == nameof(ViewModel.IsGearCountEditable))
      {
         gearCountUpDown.Enabled = ViewModel.IsGearCountEditable;
      }
      else if (e.PropertyName == nameof(ViewModel.IsTransmissionGearTypeEditable))
      {
         transTypeComboBox.Enabled = ViewModel.IsTransmissionGearTypeEditable;
      }
      else if (e.PropertyName == nameof(ViewModel.OptionalStageWarningVisible))
      {
         optionalStageWarningLabel.Visible = ViewModel.OptionalStageWarningVisible;
      }
      else if (e.PropertyName == nameof(ViewModel.TransmissionGearType))
      {
         var tgt = ViewModel.TransmissionGearType;

         // The minimum is updated before the gear count, in this order.
         BasicDatabasePopup.UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(tgt, gearCountUpDown);
         BasicDatabasePopup.UpdateNumberOfGearsInUiBasedOnTransmissionType(tgt, gearCountUpDown);

         // Relies on the item at index n being the type with value n, which follows from filling
         // the combo from Enum.GetValues.
         transTypeComboBox.SelectedIndex = (int)tgt;
      }
      else if (e.PropertyName == nameof(ViewModel.IsRoadSpeedWarningVisible))
      {
         roadSpeedWarningLabel.Visible = ViewModel.IsRoadSpeedWarningVisible;
      }
   }

   /// <summary>
   /// Every kind of collection change recopies the whole ratio list rather than applying the single
   /// change.
   /// </summary>
   private void GearRatios_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
   {
      if (viewModel != null)
      {
         BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(viewModel.GearRatios.ToArray(), gearRatioEditor.GearRatios);
      }
   }

   private void TransTypeComboBox_SelectedIndexChanged(object? sender, EventArgs e)
   {
      // SelectedItem is null while the combo has no selection; nothing is written in that case.
      if (transTypeComboBox.SelectedItem != null && viewModel != null)
      {
         viewModel.TransmissionGearType = (TransmissionGearType)transTypeComboBox.SelectedItem;
      }
   }

   /// <summary>
   /// Dropping the view model stops its later events from reaching disposed controls and turns the
   /// tach handlers into no-ops.
   /// </summary>
   private void HandleDisposed(object? sender, EventArgs e)
   {
      if (viewModel != null)
      {
         viewModel.PropertyChanged -= ViewModel_PropertyChanged;
      }

      if (viewModel != null)
      {
         viewModel.GearRatios.CollectionChanged -= GearRatios_CollectionChanged;
      }

      viewModel = null;
   }

   /// <summary>
   /// The components container owns _bindingSource, so disposing it also releases the binding.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      if (disposing && components != null)
      {
         components.Dispose();
      }

      base.Dispose(disposing);
   }

   private void InitializeComponent()
   {
      components = new System.ComponentModel.Container();
      gearCountUpDown = new NumericUpDown();
      _bindingSource = new BindingSource(components);
      gearRatioDescLabel = new Label();
      transmissionTypeDescLabel = new Label();
      transTypeComboBox = new ComboBox();
      gearingTableLayoutPanel = new TableLayoutPanel();
      _promptLabel = new Label();
      roadSpeedWarningLabel = new Label();
      optionalStageWarningLabel = new Label();
      gearHeadingLabel = new Label();
      ratioHeadingLabel = new Label();
      gearRatioEditor = new GearRatioEditor();
      ((ISupportInitialize)gearCountUpDown).BeginInit();
      ((ISupportInitialize)_bindingSource).BeginInit();
      gearingTableLayoutPanel.SuspendLayout();
      SuspendLayout();

      Description.Anchor = (AnchorStyles)ConstantProvider.ith(12);
      Description.Font = new System.Drawing.Font(StringLookup.itb(8488), ConstantProvider.itj(4));
      Description.ImeMode = ImeMode.NoControl;

      gearCountUpDown.DataBindings.Add(new Binding(StringLookup.itb(8212), _bindingSource, StringLookup.itb(8222), true));
      gearCountUpDown.Location = new System.Drawing.Point(ConstantProvider.ith(213), ConstantProvider.ith(133));
      gearCountUpDown.Maximum = new decimal(new int[] { ConstantProvider.ith(54), 0, 0, 0 });
      gearCountUpDown.Name = StringLookup.itb(8456);
      gearCountUpDown.Size = new System.Drawing.Size(ConstantProvider.ith(311), ConstantProvider.ith(32));
      gearCountUpDown.TabIndex = ConstantProvider.ith(213);
      gearCountUpDown.Value = new decimal(new int[] { ConstantProvider.ith(12), 0, 0, 0 });

      _bindingSource.DataSource = typeof(GearingStageViewModel);

      gearRatioDescLabel.Anchor = AnchorStyles.Left;
      gearRatioDescLabel.AutoSize = true;
      gearRatioDescLabel.ImeMode = ImeMode.NoControl;
      gearRatioDescLabel.Location = new System.Drawing.Point(ConstantProvider.ith(6), ConstantProvider.ith(126));
      gearRatioDescLabel.Name = StringLookup.itb(8196);
      gearRatioDescLabel.Size = new System.Drawing.Size(ConstantProvider.ith(174), ConstantProvider.ith(41));
      gearRatioDescLabel.TabIndex = ConstantProvider.ith(35);
      gearRatioDescLabel.Text = StringLookup.itb(8331);

      transmissionTypeDescLabel.Anchor = AnchorStyles.Left;
      transmissionTypeDescLabel.AutoSize = true;
      transmissionTypeDescLabel.ImeMode = ImeMode.NoControl;
      transmissionTypeDescLabel.Location = new System.Drawing.Point(ConstantProvider.ith(6), ConstantProvider.ith(53));
      transmissionTypeDescLabel.Name = StringLookup.itb(8333);
      transmissionTypeDescLabel.Size = new System.Drawing.Size(ConstantProvider.ith(170), ConstantProvider.ith(41));
      transmissionTypeDescLabel.TabIndex = ConstantProvider.ith(164);
      transmissionTypeDescLabel.Text = StringLookup.itb(9117);

      transTypeComboBox.FormattingEnabled = true;
      transTypeComboBox.Location = new System.Drawing.Point(ConstantProvider.ith(213), ConstantProvider.ith(6));
      transTypeComboBox.Name = StringLookup.itb(9094);
      transTypeComboBox.Size = new System.Drawing.Size(ConstantProvider.ith(227), ConstantProvider.ith(85));
      transTypeComboBox.TabIndex = ConstantProvider.ith(31);
      transTypeComboBox.SelectedIndexChanged += TransTypeComboBox_SelectedIndexChanged;

      gearingTableLayoutPanel.Anchor = (AnchorStyles)ConstantProvider.ith(92);
      gearingTableLayoutPanel.AutoSize = true;
      gearingTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      gearingTableLayoutPanel.ColumnCount = ConstantProvider.ith(5);
      gearingTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      gearingTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      gearingTableLayoutPanel.Controls.Add(transTypeComboBox, 1, 0);
      gearingTableLayoutPanel.Controls.Add(transmissionTypeDescLabel, 0, 0);
      gearingTableLayoutPanel.Controls.Add(gearCountUpDown, 1, 1);
      gearingTableLayoutPanel.Controls.Add(gearRatioDescLabel, 0, 1);
      gearingTableLayoutPanel.Location = new System.Drawing.Point(ConstantProvider.ith(312), ConstantProvider.ith(85));
      gearingTableLayoutPanel.Name = StringLookup.itb(9031);
      gearingTableLayoutPanel.RowCount = ConstantProvider.ith(54);
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.RowStyles.Add(new RowStyle());
      gearingTableLayoutPanel.Size = new System.Drawing.Size(ConstantProvider.ith(25), ConstantProvider.ith(103));
      gearingTableLayoutPanel.TabIndex = ConstantProvider.ith(313);

      _promptLabel.AutoSize = true;
      _promptLabel.Font = new System.Drawing.Font(StringLookup.itb(8488), ConstantProvider.itj(4), System.Drawing.FontStyle.Bold);
      _promptLabel.ImeMode = ImeMode.NoControl;
      _promptLabel.Location = new System.Drawing.Point(ConstantProvider.ith(24), 0);
      _promptLabel.Name = StringLookup.itb(9087);
      _promptLabel.Size = new System.Drawing.Size(ConstantProvider.ith(314), ConstantProvider.ith(22));
      _promptLabel.TabIndex = ConstantProvider.ith(301);
      _promptLabel.Text = StringLookup.itb(9064);

      roadSpeedWarningLabel.Font = new System.Drawing.Font(StringLookup.itb(8488), ConstantProvider.itj(4), System.Drawing.FontStyle.Bold);
      roadSpeedWarningLabel.ImeMode = ImeMode.NoControl;
      roadSpeedWarningLabel.Location = new System.Drawing.Point(ConstantProvider.ith(241), ConstantProvider.ith(85));
      roadSpeedWarningLabel.Margin = new Padding(ConstantProvider.ith(6));
      roadSpeedWarningLabel.Name = StringLookup.itb(8564);
      roadSpeedWarningLabel.Size = new System.Drawing.Size(ConstantProvider.ith(315), ConstantProvider.ith(226));
      roadSpeedWarningLabel.TabIndex = ConstantProvider.ith(283);
      roadSpeedWarningLabel.Text = StringLookup.itb(8559);
      roadSpeedWarningLabel.Visible = false;

      optionalStageWarningLabel.Font = new System.Drawing.Font(StringLookup.itb(8488), ConstantProvider.itj(4), System.Drawing.FontStyle.Bold);
      optionalStageWarningLabel.ImeMode = ImeMode.NoControl;
      optionalStageWarningLabel.Location = new System.Drawing.Point(ConstantProvider.ith(213), ConstantProvider.ith(316));
      optionalStageWarningLabel.Margin = new Padding(ConstantProvider.ith(6));
      optionalStageWarningLabel.Name = StringLookup.itb(8312);
      optionalStageWarningLabel.Size = new System.Drawing.Size(ConstantProvider.ith(317), ConstantProvider.ith(175));
      optionalStageWarningLabel.TabIndex = ConstantProvider.ith(296);
      optionalStageWarningLabel.Text = StringLookup.itb(8300);
      optionalStageWarningLabel.Visible = false;

      gearHeadingLabel.AutoSize = true;
      gearHeadingLabel.BackColor = System.Drawing.SystemColors.Control;
      gearHeadingLabel.ImeMode = ImeMode.NoControl;
      gearHeadingLabel.Location = new System.Drawing.Point(ConstantProvider.ith(107), ConstantProvider.ith(318));
      gearHeadingLabel.Name = StringLookup.itb(8477);
      gearHeadingLabel.Size = new System.Drawing.Size(ConstantProvider.ith(197), ConstantProvider.ith(27));
      gearHeadingLabel.TabIndex = ConstantProvider.ith(280);
      gearHeadingLabel.Text = StringLookup.itb(8419);

      ratioHeadingLabel.AutoSize = true;
      ratioHeadingLabel.BackColor = System.Drawing.SystemColors.Control;
      ratioHeadingLabel.ImeMode = ImeMode.NoControl;
      ratioHeadingLabel.Location = new System.Drawing.Point(ConstantProvider.ith(319), ConstantProvider.ith(318));
      ratioHeadingLabel.Name = StringLookup.itb(8351);
      ratioHeadingLabel.Size = new System.Drawing.Size(ConstantProvider.ith(174), ConstantProvider.ith(27));
      ratioHeadingLabel.TabIndex = ConstantProvider.ith(312);
      ratioHeadingLabel.Text = StringLookup.itb(9115);

      gearRatioEditor.AutoScroll = true;
      gearRatioEditor.ColumnCount = ConstantProvider.ith(5);
      gearRatioEditor.GapBelowHeadings = ConstantProvider.ith(13);
      gearRatioEditor.GearHeadingText = StringLookup.itb(8419);
      gearRatioEditor.GearRatioDecimalPlaces = ConstantProvider.ith(6);
      gearRatioEditor.GearRatioIncrement = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
      gearRatioEditor.HeadingsVisible = false;
      gearRatioEditor.IgnoreUpDownValueChangeEvents = false;
      gearRatioEditor.InterColumnGap = ConstantProvider.ith(85);
      gearRatioEditor.Location = new System.Drawing.Point(ConstantProvider.ith(107), ConstantProvider.ith(320));
      gearRatioEditor.Margin = new Padding(ConstantProvider.ith(54), ConstantProvider.ith(53), ConstantProvider.ith(54), ConstantProvider.ith(53));
      gearRatioEditor.MaximumGearRatioValue = new decimal(new int[] { 20, 0, 0, 0 });
      gearRatioEditor.MinimumGearRatioValue = new decimal(new int[] { 0, 0, 0, 0 });
      gearRatioEditor.Name = StringLookup.itb(9751);
      gearRatioEditor.NumberingDirection = NumberingDirection.BottomToTop;
      gearRatioEditor.NumericUpDownWidth = ConstantProvider.ith(311);
      gearRatioEditor.NumericUpDownX = ConstantProvider.ith(74);
      gearRatioEditor.RatioHeadingText = StringLookup.itb(9115);
      gearRatioEditor.RatioHeadingX = ConstantProvider.ith(122);
      gearRatioEditor.ShowHeadingsOnlyOnFirstColumn = true;
      gearRatioEditor.Size = new System.Drawing.Size(ConstantProvider.ith(145), ConstantProvider.ith(20));
      gearRatioEditor.TabIndex = ConstantProvider.ith(105);
      gearRatioEditor.VerticalGapBetweenGears = ConstantProvider.ith(13);

      AutoScaleDimensions = new System.Drawing.SizeF(ConstantProvider.itj(12), ConstantProvider.itj(13));
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(ratioHeadingLabel);
      Controls.Add(gearHeadingLabel);
      Controls.Add(gearRatioEditor);
      Controls.Add(optionalStageWarningLabel);
      Controls.Add(_promptLabel);
      Controls.Add(gearingTableLayoutPanel);
      Controls.Add(roadSpeedWarningLabel);
      Name = StringLookup.itb(8693);
      StepTitle = StringLookup.itb(8585);
      Controls.SetChildIndex(roadSpeedWarningLabel, 0);
      Controls.SetChildIndex(gearingTableLayoutPanel, 0);
      Controls.SetChildIndex(_promptLabel, 0);
      Controls.SetChildIndex(optionalStageWarningLabel, 0);
      Controls.SetChildIndex(Description, 0);
      Controls.SetChildIndex(gearRatioEditor, 0);
      Controls.SetChildIndex(gearHeadingLabel, 0);
      Controls.SetChildIndex(ratioHeadingLabel, 0);
      ((ISupportInitialize)gearCountUpDown).EndInit();
      ((ISupportInitialize)_bindingSource).EndInit();
      gearingTableLayoutPanel.ResumeLayout(false);
      gearingTableLayoutPanel.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
   }

   private readonly IOemFeatures oemFeatures;
   /// <summary>
   /// Null until SetViewModel receives an instance, and again after disposal.
   /// </summary>
   private GearingStageViewModel? viewModel;
   private IContainer? components;
   private NumericUpDown gearCountUpDown;
   private Label gearRatioDescLabel;
   private Label transmissionTypeDescLabel;
   private ComboBox transTypeComboBox;
   private Label _promptLabel;
   private TableLayoutPanel gearingTableLayoutPanel;
   private Label roadSpeedWarningLabel;
   private Label optionalStageWarningLabel;
   private GearRatioEditor gearRatioEditor;
   private Label gearHeadingLabel;
   private Label ratioHeadingLabel;
   /// <summary>
   /// Carries the gear count binding of gearCountUpDown. The designer points it at the view model
   /// type, and SetViewModel replaces that with the live instance.
   /// </summary>
   private BindingSource _bindingSource;
}
