/*
 * A wizard step that lets the user choose the sensor for the first NVH box from a combo box. When
 * it is shown but not visible, it passes control straight on to the wizard in the direction of
 * travel, so the step is skipped. When it is visible, it builds the list of available sensors from
 * the channel configuration, rebinds the combo box only when needed, and preselects the sensor
 * named in the first box configuration. It then asks listeners to move to the Recordings tab.
 * Sensor and tab listeners are stored in delegate fields that are updated with compare-and-swap
 * loops.
 */
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TSWizards;

internal sealed class SensorSelectionStep : BaseStepNoHelp, IMoveToTabNotifier
{
   #region Members

   private bool _viable;
   /// <summary>
   /// When true, the next visible OnShowStep rebinds the combo box even if the list is unchanged;
   /// rebinding clears it again.
   /// </summary>
   private bool _sensorsLoaded;

   /// <summary>
   /// Set by the constructor and replaced by AttachVibrationSettings; the visible path of
   /// OnShowStep dereferences it without a null check.
   /// </summary>
   private VibrationSettings? _settings;
   /// <summary>
   /// Combined sensor-change callbacks; each receives box index 0 and the newly selected
   /// SensorInput.
   /// </summary>
   private Action<int, SensorInput>? _sensorChanged;
   private Action<NVHTab>? _moveToTabEvent;

   #endregion

   #region Constructor

   public SensorSelectionStep(VibrationSettings settings) : base()
   {
      _settings = settings;

      InitializeComponent();
      UpdateLocalizedResources();
   }

   #endregion

   #region Events and Callbacks

   /// <summary>
   /// Adding the same callback twice makes it run twice per change, as Delegate.Combine keeps
   /// duplicates.
   /// </summary>
   public void AddSensorInputHandler( Action <int, SensorInput> callback )
   {
      Action<int, SensorInput>? newCallback = null;
      Action<int, SensorInput>? oldCallback = null;

      // Builds the combined delegate from a snapshot and swaps it in only if the field still holds
      // that snapshot; otherwise it retries, so a concurrent add or remove is not overwritten.
      do
      {
         oldCallback = _sensorChanged;
         newCallback = (Action<int, SensorInput>) Delegate.Combine( oldCallback, callback );

      } while (System.Threading.Interlocked.CompareExchange( ref _sensorChanged, newCallback, oldCallback ) != oldCallback);
   }

   public void RemoveSensorInputHandler( Action<int, SensorInput>? callback )
   {
      Action<int, SensorInput>? oldCallback = null;
      Action<int, SensorInput>? newCallback = null;

      do
      {
         oldCallback = _sensorChanged;
         // Delegate.Remove drops the last matching entry, leaves the list unchanged when the
         // callback is absent, and yields null once the list is empty.
         newCallback = (Action<int, SensorInput>?) Delegate.Remove( oldCallback, callback );

      } while (System.Threading.Interlocked.CompareExchange( ref _sensorChanged, newCallback, oldCallback ) != oldCallback);
   }

   /// <summary>
   /// Uses the same retrying compare-and-swap pattern as the sensor handlers, applied to the
   /// tab-change listeners.
   /// </summary>
   public event Action<NVHTab>? MoveToTab
   {
      add
      {
         Action<NVHTab>? newCallback = null;
         Action<NVHTab>? oldCallback = null;

         do
         {
            oldCallback = _moveToTabEvent;
            newCallback = (Action<NVHTab>) Delegate.Combine( oldCallback, value );

         } while (System.Threading.Interlocked.CompareExchange( ref _moveToTabEvent, newCallback, oldCallback ) != oldCallback);
      }

      remove
      {
         Action<NVHTab>? newCallback = null;
         Action<NVHTab>? oldCallback = null;

         do
         {
            oldCallback = _moveToTabEvent;
            newCallback = (Action<NVHTab>?) Delegate.Remove( oldCallback, value );

         } while (System.Threading.Interlocked.CompareExchange( ref _moveToTabEvent, newCallback, oldCallback ) != oldCallback);
      }
   }

   #endregion

   #region Properties

   public bool GetViable()
   {
      return _viable;
   }

   private void SetViable( bool value )
   {
      _viable = value;
   }

   private bool GetSensorsLoaded()
   {
      return _sensorsLoaded;
   }

   public void SetSensorsLoaded( bool value )
   {
      _sensorsLoaded = value;
   }

   #endregion

   #region IMoveToTabNotifier Mmembers

   public void InvokeMoveToTabEvent( NVHTab index )
   {
      // Reads the field once so that a removal between the null check and the call cannot leave a
      // null delegate to invoke.
      Action<NVHTab>? invokeCallback = _moveToTabEvent;

      if (invokeCallback != null)
         invokeCallback( index );
   }

   #endregion

   #region Methods

   /// <summary>
   /// Raising the loaded flag first forces the visible path of OnShowStep to rebind the sensor
   /// list.
   /// </summary>
   public void NavigateStepForward()
   {
      SetSensorsLoaded( true );
      OnShowStep( new ShowStepEventArgs( BaseWizard.StepDirection.Forward ) );
   }


   public void AttachVibrationSettings( VibrationSettings settings )
   {
      _settings = settings;
      // Each call adds another subscription, so calling this twice makes every selection change
      // notify listeners twice.
      _sensorComboBox.SelectedIndexChanged += SensorComboBox_SelectedIndexChanged;
   }

   #endregion

   #region Overrides

   protected override void OnShowStep( ShowStepEventArgs e )
   {
      // A step that is not visible hands control to the wizard: moving back on Reverse and forward
      // otherwise. Nothing happens when there is no wizard.
      if (IsVisible == false)
      {
         if (e.Direction == BaseWizard.StepDirection.Reverse)
         {

            BaseWizard? baseWizard = Wizard;

            if (baseWizard == null)
               return;

            baseWizard.MoveBack();
         }
         else
         {
            var baseWizard = Wizard;

            if (baseWizard == null)
               return;

            baseWizard.MoveNext();
         }
      }
      else
      {
         base.OnShowStep( e );

         ScopeChannelIndex temperatureInputChannelIndex = default;
         bool temperatureConverterSupportsIepe          = false;
         // IEPE support is reported only when the converter implements the IEPE interface and the
         // channel mapped from tag 1 is listed among its IEPE channel indexes; otherwise the value
         // stays false.
         var converter                                  = _settings!.Converter as IDeviceSeriesSupportsIEPE;

         if (converter is not null)
         {
            temperatureInputChannelIndex     = _settings.ChannelsConfiguration.GetChannelIndexFromChannelTag( ChannelTag.FromInt32( 1 ) );
            temperatureConverterSupportsIepe = converter.IEPEChannelIndexes.Contains( (int) temperatureInputChannelIndex );
         }

         NvhChannelsConfigurationBehaviour channelsConfigurationBehaviour = _settings.ChannelsConfiguration.ConfigurationBehaviour;
         List<ModeInterfaceAndSensor> list                                = channelsConfigurationBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList( 0 );
         // Takes the mode from list[0], so an empty default list throws here.
         List<SensorInput> sensorInputList                                = channelsConfigurationBehaviour.SensorInterfaceManager.GetAvailableSensors( list[0].NvhBoxMode, temperatureConverterSupportsIepe );
         string preferredSensorName                                       = string.Empty;

         // With no box configuration, the name stays empty and SelectSensor leaves the current
         // selection alone.
         if (_settings.NvhHardwareConfiguration.NvhBoxConfigurations.Count >= 1)
            preferredSensorName = _settings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor.Name;

         // Rebinds when forced or when the items differ from the new list in content or order. For
         // example, with items [A, B], a new list [A, B] and the flag false, there is no rebind
         // and the user's selection is kept.
         if (GetSensorsLoaded() || _sensorComboBox.Items.OfType<SensorInput>().ToList().SequenceEqual( sensorInputList ) == false)
         {
            _sensorComboBox.DataSource    = sensorInputList;
            _sensorComboBox.DisplayMember = "Name";
            SetSensorsLoaded( false );
         }

         SelectSensor( preferredSensorName );

         InvokeMoveToTabEvent( NVHTab.Recordings );
      }
   }


   /// <summary>
   /// Viable only when settings exist and a converter is set; the _viable flag is not consulted
   /// here.
   /// </summary>
   protected override bool CheckWizardViability()
   {
      if (_settings != null)
         return _settings.Converter == null ? false : true;

      return false;
   }

   #endregion

   #region Event Handlers

   /// <summary>
   /// Handles the SelectedIndexChanged event of the _sensorComboBox control.
   /// </summary>
   /// <param name="sender">The source of the event.</param>
   /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
   private void SensorComboBox_SelectedIndexChanged(object? sender, EventArgs e)
   {
      // Nothing is read from the combo box when there are no subscribers; items that are not
      // SensorInput are ignored.
      if (_sensorChanged != null)
      {
         SensorInput? item = _sensorComboBox.SelectedItem as SensorInput;
         if (item != null)
            _sensorChanged( 0, item );
      }
   }

   #endregion

   #region Helper Methods

   /// <summary>
   /// Selects an item by name from the _sensorComboBox data bound list
   /// </summary>
   /// <param name="sensorName">The sensor name to select in the NVH box's owned sensor list.</param>
   private void SelectSensor(string sensorName)
   {
      // Scans the items in order and selects the first one whose Name matches exactly, compared
      // case-sensitively. When no item matches, the selection is left unchanged.
      if (!StringTools.IsNullOrEmpty( sensorName ))
      {
         for (int outerIndex = 0; outerIndex < _sensorComboBox.Items.Count; outerIndex++)
         {
            if (_sensorComboBox.Items[outerIndex] is SensorInput sensorInput)
            {
               if (sensorInput.Name == sensorName)
               {
                  _sensorComboBox.SelectedIndex = outerIndex;
                  break;
               }
            }
         }
      }
   }


   /// <summary>
   /// Update localized resource strings in the form to account for any language changes.
   /// </summary>
   private void UpdateLocalizedResources()
   {
      // Runs after InitializeComponent in the constructor, so these resource strings replace the
      // designer's default texts.
      Text                  = Resources.Wizards_StepTitle;
      label2.Text           = Resources.SensorStage_SelectSensor;
      _sensorTypeLabel.Text = Resources.SensorStage_SensorType;
      _moveOnLabel.Text     = Resources.Wizards_PressNextToContinue;
   }


   #endregion

   #region Code Generated by Windows Forms Designer

   #region Disposing


   /// <summary>
   /// Releases unmanaged and - optionally - managed resources
   /// </summary>
   /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
   protected override void Dispose(bool disposing)
   {
      if (disposing)
      {
         if (components != null)
         {
            components.Dispose();
         }
      }
      base.Dispose(disposing);
   }

   #endregion

   private IContainer? components = null;
   private Label label2;
   private ComboBox _sensorComboBox;
   private Label _sensorTypeLabel;
   private Label _moveOnLabel;


   /// <summary>
   /// Required method for Designer support - do not modify
   /// the contents of this method with the code editor.
   /// </summary>
   private void InitializeComponent()
   {
      this.label2 = new System.Windows.Forms.Label();
      this._sensorComboBox = new System.Windows.Forms.ComboBox();
      this._moveOnLabel = new System.Windows.Forms.Label();
      this._sensorTypeLabel = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // StepDescription
      // 
      this.Description.Text = "";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
      this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label2.Location = new System.Drawing.Point(24, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(468, 22);
      this.label2.TabIndex = 1;
      this.label2.Text = "Select Sensor";
      // 
      // _sensorComboBox
      // 
      this._sensorComboBox.FormattingEnabled = true;
      this._sensorComboBox.Location = new System.Drawing.Point(184, 318);
      this._sensorComboBox.Name = "_sensorComboBox";
      this._sensorComboBox.Size = new System.Drawing.Size(444, 85);
      this._sensorComboBox.TabIndex = 105;
      // 
      // _moveOnLabel
      // 
      this._moveOnLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this._moveOnLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
      this._moveOnLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._moveOnLabel.Location = new System.Drawing.Point(305, 256);
      this._moveOnLabel.Name = "_moveOnLabel";
      this._moveOnLabel.Size = new System.Drawing.Size(306, 22);
      this._moveOnLabel.TabIndex = 283;
      this._moveOnLabel.Text = "Press \'Next\' to continue";
      this._moveOnLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _sensorTypeLabel
      // 
      this._sensorTypeLabel.AutoSize = true;
      this._sensorTypeLabel.Location = new System.Drawing.Point(230, 223);
      this._sensorTypeLabel.Name = "_sensorTypeLabel";
      this._sensorTypeLabel.Size = new System.Drawing.Size(469, 41);
      this._sensorTypeLabel.TabIndex = 312;
      this._sensorTypeLabel.Text = "Sensor Types Available";
      // 
      // SensorStage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._sensorTypeLabel);
      this.Controls.Add(this._sensorComboBox);
      this.Controls.Add(this._moveOnLabel);
      this.Controls.Add(this.label2);
      this.Name = "SensorStage";
      this.StepDescription = "";
      this.StepTitle = "NVH Wizard";
      this.Controls.SetChildIndex(this.Description, 0);
      this.Controls.SetChildIndex(this._moveOnLabel, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this._sensorComboBox, 0);
      this.Controls.SetChildIndex(this._sensorTypeLabel, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

   }


   #endregion
}
