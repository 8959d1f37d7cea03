/*
 * A toolbar user control gathers capture, gear, RPM and road-speed readout, signal-marker,
 * over-voltage and playback items into one docked ToolStrip. Most buttons' Click events are
 * re-exposed as public events, so a host subscribes straight to the buttons, while the road-speed
 * button raises its own RoadSpeedButtonClick. The host drives button state through
 * UpdatePlaybackButtonEnabledState, and the display setters run their label changes through
 * ExecuteOnUiThread. The gear-lock and road-speed flags are stored in fields and combined in
 * UpdateGearControlsVisibility, which each flag setter re-runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using Velbebex.Windows.Forms;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui
{
	public class AudioStyleControls : UserControl
	{
		public AudioStyleControls()
		{
			InitializeComponent();

			// Must run after InitializeComponent, because it writes to toolbar items that only
			// exist once that method has created them.
			SetButtonText();
		}

		/// <summary>
		/// The add and remove accessors attach the handler to the button's own Click, so handlers
		/// receive the ToolStripButton as sender, not this control; the events below follow the
		/// same pattern.
		/// </summary>
		public event EventHandler RewindButtonClicked
		{
			add
			{
				RewindToZero.Click += value;
			}
			remove
			{
				RewindToZero.Click -= value;
			}
		}
		public event EventHandler PlayBackwardsButtonClicked
		{
			add
			{
				PlayBackwards.Click += value;
			}
			remove
			{
				PlayBackwards.Click -= value;
			}
		}
		public event EventHandler StopPlaybackButtonClicked
		{
			add
			{
				StopPlayback.Click += value;
			}
			remove
			{
				StopPlayback.Click -= value;
			}
		}
		public event EventHandler PlayButtonClicked
		{
			add
			{
				PlayForwards.Click += value;
			}
			remove
			{
				PlayForwards.Click -= value;
			}
		}
		public event EventHandler FastForwardButtonClicked
		{
			add
			{
				FastForward.Click += value;
			}
			remove
			{
				FastForward.Click -= value;
			}
		}
		public event EventHandler StepForwardButtonClicked
		{
			add
			{
				StepForward.Click += value;
			}
			remove
			{
				StepForward.Click -= value;
			}
		}
		public event EventHandler StepBackwardButtonClicked
		{
			add
			{
				StepBack.Click += value;
			}
			remove
			{
				StepBack.Click -= value;
			}
		}
		/// <summary>
		/// Starting a capture is wired to the RecordStartStop button.
		/// </summary>
		public event EventHandler StartCaptureClick
		{
			add
			{
				RecordStartStop.Click += value;
			}
			remove
			{
				RecordStartStop.Click -= value;
			}
		}
		/// <summary>
		/// Stopping a capture is wired to the PauseRecording button.
		/// </summary>
		public event EventHandler StopCaptureClick
		{
			add
			{
				PauseRecording.Click += value;
			}
			remove
			{
				PauseRecording.Click -= value;
			}
		}
		public event EventHandler ResetCaptureClick
		{
			add
			{
				ResetCapture.Click += value;
			}
			remove
			{
				ResetCapture.Click -= value;
			}
		}
		public event EventHandler GearUpClick
		{
			add
			{
				UpGear.Click += value;
			}
			remove
			{
				UpGear.Click -= value;
			}
		}
		public event EventHandler GearDownClick
		{
			add
			{
				DownGear.Click += value;
			}
			remove
			{
				DownGear.Click -= value;
			}
		}
		public event EventHandler PlaceMarkerClick
		{
			add
			{
				PlaceMarker.Click += value;
			}
			remove
			{
				PlaceMarker.Click -= value;
			}
		}
		public event EventHandler ScrollMarkerBackClick
		{
			add
			{
				ScrollMarkerBack.Click += value;
			}
			remove
			{
				ScrollMarkerBack.Click -= value;
			}
		}
		public event EventHandler ScrollMarkerForwardClick
		{
			add
			{
				ScrollMarkerForward.Click += value;
			}
			remove
			{
				ScrollMarkerForward.Click -= value;
			}
		}
		public event EventHandler ChannelInfoClick
		{
			add
			{
				ChannelInformation.Click += value;
			}
			remove
			{
				ChannelInformation.Click -= value;
			}
		}
		/// <summary>
		/// Unlike the forwarded events, this one is raised by OnRoadSpeedButtonClick with this
		/// control as sender.
		/// </summary>
		public event EventHandler RoadSpeedButtonClick;

		private bool gearControlsLocked;
		private bool roadSpeedEnabled;
		/// <summary>
		/// The last speed shown; it stays null until DisplayRoadSpeed first runs, and
		/// UpdateDisplayedRoadSpeedUnits converts it to new units.
		/// </summary>
		private VehicleSpeed? vehicleSpeed;

		/// <summary>
		/// Sets Enabled and Visible directly, without ExecuteOnUiThread. For example,
		/// capturing=true and dataCaptured=true disables every playback and marker-scroll button
		/// but still enables PlaceMarker; capturing=false with data enables them all.
		/// </summary>
		public void UpdatePlaybackButtonEnabledState(bool deviceConnected, bool capturing, bool dataCaptured, bool resetRequired)
		{
			ScrollMarkerBack.Enabled =
				ScrollMarkerForward.Enabled =
					StepBack.Enabled =
						StepForward.Enabled =
							FastForward.Enabled =
								PlayForwards.Enabled =
									StopPlayback.Enabled =
										PlayBackwards.Enabled =
											RewindToZero.Enabled = !capturing && dataCaptured;
			RecordStartStop.Enabled = deviceConnected;
			PauseRecording.Enabled = deviceConnected;
			ResetCapture.Enabled = deviceConnected && dataCaptured;
			// Only one of PauseRecording and RecordStartStop is visible at a time, so the two
			// buttons swap in the same toolbar position.
			PauseRecording.Visible = capturing;
			RecordStartStop.Visible = !capturing;
			PlaceMarker.Enabled = capturing || dataCaptured;
			// With no data, or when a reset is required, the button offers a fresh start; with
			// kept data it offers to resume. Its tooltip is given the same text.
			if (!dataCaptured || resetRequired)
			{
				string resources = Properties.Resources.AudioStyleControls_StartRecording;
				string text;
				RecordStartStop.Text = (text = resources);
				RecordStartStop.ToolTipText = text;
			}
			else
			{
				string resources = Properties.Resources.AudioStyleControls_ResumeRecording;
				string text;
				RecordStartStop.Text = (text = resources);
				RecordStartStop.ToolTipText = text;
			}
		}
		/// <summary>
		/// A null channel hides the indicator and clears its text; a channel shows the over-voltage
		/// prefix followed by that channel's name.
		/// </summary>
		public void UpdateOverVoltageIndicator(ScopeChannelIndex? channelIndex)
		{
			this.ExecuteOnUiThread(delegate()
			{
				OverVoltageIndicator.Visible = (channelIndex != null);
				OverVoltageIndicator.Text = ((channelIndex != null) ? (Resources.AudioStyleControls_OVLD + ChannelIndexesNamesAndNumbers.GetChannelName(channelIndex.Value)) : string.Empty);
			});
		}
		public void DisplayRoadSpeed(VehicleSpeed speed)
		{
			this.ExecuteOnUiThread(delegate()
			{
				// When the stored speed equals the new one, the label is left as it is.
				if (this.vehicleSpeed != null && this.vehicleSpeed.Value == speed)
				{
					return;
				}
				this.vehicleSpeed = new VehicleSpeed?(speed);
				RoadSpeed.Text = speed.ToString();
			});
		}
		/// <summary>
		/// Re-displays the stored speed converted to kilometres or miles per hour. Units that are
		/// neither leave the display unchanged. With no speed stored yet, it shows zero in the new
		/// units, which also sets vehicleSpeed.
		/// </summary>
		public void UpdateDisplayedRoadSpeedUnits(UnitBase newUnits)
		{
			this.ExecuteOnUiThread(delegate()
			{
				if (this.vehicleSpeed != null)
				{
					VehicleSpeed vehicleSpeed = this.vehicleSpeed.Value;
					if (newUnits.AreKilometersPerHour())
					{
						this.DisplayRoadSpeed(vehicleSpeed.AsKilometersPerHour);
						return;
					}
					if (newUnits.AreMilesPerHour())
					{
						this.DisplayRoadSpeed(vehicleSpeed.AsMilesPerHour);
						return;
					}
				}
				else
				{
					this.DisplayRoadSpeed(new VehicleSpeed(0.0, newUnits));
				}
			});
		}
		public void SetRpm(double rpm)
		{
			this.ExecuteOnUiThread(delegate()
			{
				// "N0" rounds to no decimals with group separators in the current culture, so
				// 2345.6 shows as "2,346 RPM" under en-US.
				RpmLabel.Text = rpm.ToString("N0") + " RPM";
			});
		}
		internal void UpdateGearDisplay(int gear)
		{
			this.ExecuteOnUiThread(delegate()
			{
				CurrentGear.Text = SignalViewGearChange.GetName(gear);
			});
		}
		/// <summary>
		/// Stores the flag and then re-evaluates gear visibility, which also depends on
		/// roadSpeedEnabled.
		/// </summary>
		internal void SetGearControlsLocked(bool gearControlsLocked)
		{
			this.gearControlsLocked = gearControlsLocked;
			this.RefreshOnUiThread();
		}
		/// <summary>
		/// When road speed is enabled, the up and down gear buttons are hidden, though the gear
		/// label and value stay visible unless the gear controls are locked.
		/// </summary>
		internal void SetRoadSpeedEnabled(bool roadSpeedEnabled)
		{
			this.roadSpeedEnabled = roadSpeedEnabled;
			this.RefreshOnUiThread();
		}
		internal void RefreshOnUiThread()
		{
			this.ExecuteOnUiThread(new Action(this.UpdateGearControlsVisibility));
		}
		protected virtual void OnRoadSpeedButtonClick(EventArgs e)
		{
			// The handler is copied to a local first, so a subscriber removed between the null
			// check and the call cannot leave it null.
			EventHandler roadSpeedButtonClick = this.RoadSpeedButtonClick;
			if (roadSpeedButtonClick == null)
			{
				return;
			}
			roadSpeedButtonClick(this, e);
		}
		private void RoadSpeed_Click(object sender, EventArgs e)
		{
			this.OnRoadSpeedButtonClick(EventArgs.Empty);
		}

		private void SetButtonText()
		{
			PlaybackLabel.Text = Resources.AudioStyleControls_Playback;
			RewindToZero.ToolTipText = Resources.AudioStyleControls_Rewind;
			FastForward.ToolTipText = Properties.Resources.AudioStyleControls_FastForward;
			PlayBackwards.ToolTipText = Resources.AudioStyleControls_PlayReverse;
			PlayForwards.ToolTipText = Resources.AudioStyleControls_Play;
			StepBack.ToolTipText = Resources.AudioStyleControls_StepReverse;
			StepForward.ToolTipText = Resources.AudioStyleControls_StepForward;
			ChannelInformation.Text = Properties.Resources.AudioStyleControls_ChannelInfo;
			ChannelInformation.ToolTipText = Properties.Resources.AudioStyleControls_ChannelInfo;
			SignalMarkersLabel.Text = Properties.Resources.AudioStyleControls_SignalMarkers;
			ScrollMarkerForward.ToolTipText = Properties.Resources.VibrationAnalyser_InitializeComponent_Scroll_forwards_through_signal_markers;
			PlaceMarker.Text = Resources.VibrationAnalyser_InitializeComponent_Mark_Signal;
			PlaceMarker.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Place_Signal_Marker;
			ScrollMarkerBack.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Scroll_back_through_signal_markers;
			UpGear.ToolTipText = Properties.Resources.VibrationAnalyser_InitializeComponent_Up_Gear;
			DownGear.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Down_Gear;
			GearLabel.Text = Resources.VibrationAnalyser_InitializeComponent_Gear;
			CurrentGear.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Display_the_currently_selected_gear;
			ResetCapture.ToolTipText = Properties.Resources.VibrationAnalyser_InitializeComponent_Reset_Current_Capture;
			ResetCapture.Text = Properties.Resources.VibrationAnalyser_InitializeComponent_Reset;
			RoadSpeed.ToolTipText = Resources.AudioStyleControls_ClickToSwitchSpeedUnits;

			RecordStartStop.Text = Resources.AudioStyleControls_StartRecording;
			RecordStartStop.ToolTipText = Resources.AudioStyleControls_StartRecording;

			PauseRecording.Text = Resources.AudioStyleControls_Stop;
			PauseRecording.ToolTipText = Resources.AudioStyleControls_Stop;
		}

		/// <summary>
		/// The components container is disposed only when it is non-null and only on explicit
		/// disposal, before the base class releases the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IContainer container = this.components;
				if (container != null)
				{
					container.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar items in display order. The gear and road-speed separators start
		/// hidden, as does OverVoltageIndicator, which stays hidden until
		/// UpdateOverVoltageIndicator shows it. Only RoadSpeed has a Click handler wired here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(AudioStyleControls));
			this.toolStrip1 = new ToolStrip();
			this.RecordStartStop = new ToolStripButton();
			this.PauseRecording = new ToolStripButton();
			this.ResetCapture = new ToolStripButton();
			this.tsspCaptureControlSeperator = new ToolStripSeparator();
			this.GearLabel = new ToolStripLabel();
			this.CurrentGear = new ToolStripLabel();
			this.UpGear = new ToolStripButton();
			this.DownGear = new ToolStripButton();
			this.tsspGearControlSeperator = new ToolStripSeparator();
			this.RpmLabel = new ToolStripLabel();
			this.RoadSpeed = new ToolStripButton();
			this.tsspRoadSpeedSeperator = new ToolStripSeparator();
			this.SignalMarkersLabel = new ToolStripLabel();
			this.PlaceMarker = new ToolStripButton();
			this.ScrollMarkerBack = new ToolStripButton();
			this.ScrollMarkerForward = new ToolStripButton();
			this.tsspSignalMarkerSeperator = new ToolStripSeparator();
			this.OverVoltageIndicator = new ToolStripButton();
			this.tsspOverVoltageSeperator = new ToolStripSeparator();
			this.PlaybackLabel = new ToolStripLabel();
			this.RewindToZero = new ToolStripButton();
			this.PlayBackwards = new ToolStripButton();
			this.StepBack = new ToolStripButton();
			this.StopPlayback = new ToolStripButton();
			this.PlayForwards = new ToolStripButton();
			this.StepForward = new ToolStripButton();
			this.FastForward = new ToolStripButton();
			this.tsspPlaybackSeperator = new ToolStripSeparator();
			this.ChannelInformation = new ToolStripButton();
			this.toolStrip1.SuspendLayout();
			base.SuspendLayout();
			this.toolStrip1.Dock = DockStyle.Fill;
			this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStrip1.ImageScalingSize = new Size(20, 20);
			this.toolStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.RecordStartStop,
				this.PauseRecording,
				this.ResetCapture,
				this.tsspCaptureControlSeperator,
				this.GearLabel,
				this.CurrentGear,
				this.UpGear,
				this.DownGear,
				this.tsspGearControlSeperator,
				this.RpmLabel,
				this.RoadSpeed,
				this.tsspRoadSpeedSeperator,
				this.SignalMarkersLabel,
				this.PlaceMarker,
				this.ScrollMarkerBack,
				this.ScrollMarkerForward,
				this.tsspSignalMarkerSeperator,
				this.OverVoltageIndicator,
				this.tsspOverVoltageSeperator,
				this.PlaybackLabel,
				this.RewindToZero,
				this.PlayBackwards,
				this.StepBack,
				this.StopPlayback,
				this.PlayForwards,
				this.StepForward,
				this.FastForward,
				this.tsspPlaybackSeperator,
				this.ChannelInformation
			});
			this.toolStrip1.Location = new Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Stretch = true;
			this.toolStrip1.TabIndex = 7;
			this.toolStrip1.Text = "toolStrip1";
			this.RecordStartStop.Image = Images.GetBitmap14();
			this.RecordStartStop.ImageScaling = ToolStripItemImageScaling.None;
			this.RecordStartStop.ImageTransparentColor = Color.Magenta;
			this.RecordStartStop.Name = "RecordStartStop";
			this.PauseRecording.Image = Images.GetBitmap18();
			this.PauseRecording.ImageScaling = ToolStripItemImageScaling.None;
			this.PauseRecording.ImageTransparentColor = Color.Magenta;
			this.PauseRecording.Name = "PauseRecording";
			this.ResetCapture.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.ResetCapture.Image = Images.GetBitmap15();
			this.ResetCapture.ImageTransparentColor = Color.White;
			this.ResetCapture.Name = "ResetCapture";
			this.ResetCapture.Text = Resources.VibrationAnalyser_InitializeComponent_Reset;
			this.ResetCapture.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Reset_Current_Capture;
			this.tsspCaptureControlSeperator.Name = "tsspCaptureControlSeperator";
			this.GearLabel.Name = "GearLabel";
			this.GearLabel.Text = Resources.VibrationAnalyser_InitializeComponent_Gear;
			this.CurrentGear.Name = "CurrentGear";
			this.CurrentGear.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Display_the_currently_selected_gear;
			this.UpGear.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.UpGear.Image = Images.GetBitmap19();
			this.UpGear.ImageTransparentColor = Color.Magenta;
			this.UpGear.Name = "UpGear";
			this.UpGear.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Up_Gear;
			this.DownGear.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.DownGear.Image = Images.GetBitmap05();
			this.DownGear.ImageTransparentColor = Color.Magenta;
			this.DownGear.Name = "DownGear";
			this.DownGear.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Down_Gear;
			this.tsspGearControlSeperator.Name = "tsspGearControlSeperator";
			this.tsspGearControlSeperator.Visible = false;
			this.RpmLabel.ForeColor = Color.Blue;
			this.RpmLabel.Name = "RpmLabel";
			this.RoadSpeed.ForeColor = Color.Red;
			this.RoadSpeed.Name = "RoadSpeed";
			this.RoadSpeed.Click += this.RoadSpeed_Click;
			this.tsspRoadSpeedSeperator.Name = "tsspRoadSpeedSeperator";
			this.tsspRoadSpeedSeperator.Visible = false;
			this.SignalMarkersLabel.Name = "SignalMarkersLabel";
			this.PlaceMarker.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.PlaceMarker.Image = Images.GetBitmap04();
			this.PlaceMarker.ImageTransparentColor = Color.Magenta;
			this.PlaceMarker.Name = "PlaceMarker";
			this.PlaceMarker.Text = Resources.VibrationAnalyser_InitializeComponent_Mark_Signal;
			this.PlaceMarker.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Place_Signal_Marker;
			this.ScrollMarkerBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.ScrollMarkerBack.Image = Images.GetBitmap13();
			this.ScrollMarkerBack.ImageTransparentColor = Color.Magenta;
			this.ScrollMarkerBack.Name = "ScrollMarkerBack";
			this.ScrollMarkerBack.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Scroll_back_through_signal_markers;
			this.ScrollMarkerForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.ScrollMarkerForward.Image = Images.GetBitmap08();
			this.ScrollMarkerForward.ImageTransparentColor = Color.Magenta;
			this.ScrollMarkerForward.Name = "ScrollMarkerForward";
			this.ScrollMarkerForward.ToolTipText = Resources.VibrationAnalyser_InitializeComponent_Scroll_forwards_through_signal_markers;
			this.tsspSignalMarkerSeperator.Name = "tsspSignalMarkerSeperator";
			this.OverVoltageIndicator.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.OverVoltageIndicator.Font = new Font("Arial", 12f, FontStyle.Bold);
			this.OverVoltageIndicator.ForeColor = Color.Red;
			this.OverVoltageIndicator.Image = Images.GetBitmap09();
			this.OverVoltageIndicator.ImageTransparentColor = Color.Magenta;
			this.OverVoltageIndicator.Name = "OverVoltageIndicator";
			this.OverVoltageIndicator.Visible = false;
			this.PlaybackLabel.Name = "PlaybackLabel";
			this.RewindToZero.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.RewindToZero.Image = Images.GetBitmap06();
			this.RewindToZero.ImageTransparentColor = Color.Magenta;
			this.RewindToZero.Name = "RewindToZero";
			this.PlayBackwards.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.PlayBackwards.Image = Images.GetBitmap11();
			this.PlayBackwards.ImageTransparentColor = Color.Magenta;
			this.PlayBackwards.Name = "PlayBackwards";
			this.StepBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.StepBack.Image = Images.GetBitmap16();
			this.StepBack.ImageTransparentColor = Color.Magenta;
			this.StepBack.Name = "StepBack";
			this.StopPlayback.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.StopPlayback.Image = Images.GetBitmap10();
			this.StopPlayback.ImageTransparentColor = Color.Magenta;
			this.StopPlayback.Name = "StopPlayback";
			this.StopPlayback.ToolTipText = Resources.AudioStyleControls_Stop;
			this.PlayForwards.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.PlayForwards.Image = Images.GetBitmap12();
			this.PlayForwards.ImageTransparentColor = Color.Magenta;
			this.PlayForwards.Name = "PlayForwards";
			this.StepForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.StepForward.Image = Images.GetBitmap17();
			this.StepForward.ImageTransparentColor = Color.Magenta;
			this.StepForward.Name = "StepForward";
			this.FastForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.FastForward.Image = Images.GetBitmap07();
			this.FastForward.ImageTransparentColor = Color.Magenta;
			this.FastForward.Name = "FastForward";
			this.tsspPlaybackSeperator.Name = "tsspPlaybackSeperator";
			this.ChannelInformation.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.ChannelInformation.ImageTransparentColor = Color.Magenta;
			this.ChannelInformation.Name = "ChannelInformation";
			this.ChannelInformation.Text = Properties.Resources.AudioStyleControls_ChannelInfo;
			this.ChannelInformation.ToolTipText = Properties.Resources.AudioStyleControls_ChannelInfo;
			this.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.toolStrip1);
			base.Margin = new Padding(4, 4, 4, 4);
			base.Name = "$this";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Locked hides all four gear items. Unlocked with road speed enabled shows the gear label
		/// and current gear but hides the up and down buttons. Unlocked with road speed disabled
		/// shows all four.
		/// </summary>
		private void UpdateGearControlsVisibility()
		{
			bool gearButtonsVisible = !this.roadSpeedEnabled;
			UpGear.Visible = (!this.gearControlsLocked && gearButtonsVisible);
			DownGear.Visible = (!this.gearControlsLocked && gearButtonsVisible);
			GearLabel.Visible = !this.gearControlsLocked;
			CurrentGear.Visible = !this.gearControlsLocked;
		}

		private ToolStrip toolStrip1;
		private ToolStripButton RecordStartStop;
		private ToolStripButton PauseRecording;
		private ToolStripButton ResetCapture;
		private ToolStripSeparator tsspCaptureControlSeperator;
		private ToolStripLabel GearLabel;
		private ToolStripLabel CurrentGear;
		private ToolStripButton UpGear;
		private ToolStripButton DownGear;
		private ToolStripSeparator tsspGearControlSeperator;
		private ToolStripButton RoadSpeed;
		private ToolStripSeparator tsspRoadSpeedSeperator;
		private ToolStripLabel SignalMarkersLabel;
		private ToolStripButton PlaceMarker;
		private ToolStripButton ScrollMarkerBack;
		private ToolStripButton ScrollMarkerForward;
		private ToolStripSeparator tsspSignalMarkerSeperator;
		private ToolStripSeparator tsspOverVoltageSeperator;
		private ToolStripLabel PlaybackLabel;
		private ToolStripButton RewindToZero;
		private ToolStripButton PlayBackwards;
		private ToolStripButton StopPlayback;
		private ToolStripButton PlayForwards;
		private ToolStripButton StepForward;
		private ToolStripButton StepBack;
		private ToolStripButton FastForward;
		private ToolStripSeparator tsspPlaybackSeperator;
		private ToolStripLabel RpmLabel;
		private ToolStripButton ChannelInformation;
		/// <summary>
		/// Read only in Dispose, which checks it for null.
		/// </summary>
		private IContainer components;
		private ToolStripButton OverVoltageIndicator;
	}
}
