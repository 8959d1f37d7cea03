/*
 * Wraps a strobe balance config for a calibration run. Most properties and the PropertyChanged
 * event forward to the wrapped config, so reads and writes act on it directly. NumberingDirection
 * is fixed to Clockwise and ShowDirectionOfRotation to false, and writes to either are discarded.
 * Complete runs on the given control's UI thread and passes the wrapped config, not the wrapper,
 * to the callback.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PropshaftBalancing.Config.Interfaces
{
	public partial class CalibrateConfig : IStrobeBalanceConfig
	{
		private Control invokable;
		private IStrobeBalanceConfig config;
		private Action<IBalanceConfig> onComplete;
		/// <summary>
		/// Handlers attach to and detach from the wrapped config itself; the wrapper keeps no
		/// handler list of its own.
		/// </summary>
		public event PropertyChangedEventHandler? PropertyChanged { add {config.PropertyChanged += value;}remove{config.PropertyChanged-= value;}}


		public CalibrateConfig(Control invokable,IStrobeBalanceConfig config, Action<IBalanceConfig> onComplete)
		{
			this.invokable = invokable;
			this.config = config;
			this.onComplete = onComplete;
		}

		public string Description { get => config.Description; set => config.Description = value; }
		public WeightStyle WeightStyle => config.WeightStyle;

		public double[] AvailableWeights { get => config.AvailableWeights; set => config.AvailableWeights = value; }

		public double TrialWeight { get => config.TrialWeight; set => config.TrialWeight = value; }

		public int DesiredRPM { get => config.DesiredRPM; set => config.DesiredRPM = value; }

		public int DesiredRPMRange { get => config.DesiredRPMRange; set => config.DesiredRPMRange = value; }

		public double InbalanceLowThresh { get => config.InbalanceLowThresh; set => config.InbalanceLowThresh = value; }

		public int NumberOfCaptures { get => config.NumberOfCaptures; set => config.NumberOfCaptures = value; }

		public double InbalanceHighThresh { get => config.InbalanceHighThresh; set => config.InbalanceHighThresh = value; }

		public ImbalanceMagUnit MagUnit { get => config.MagUnit; set => config.MagUnit = value; }

		public ImbalanceAngleUnit AngleUnit { get => config.AngleUnit; set => config.AngleUnit = value; }

		public double Diameter { get => config.Diameter; set => config.Diameter = value; }
		public double Circumference { get => config.Circumference; set => config.Circumference = value; }

		public NumberingDirection NumberingDirection { get => NumberingDirection.Clockwise; set => _ = value; }

		public bool ShowDirectionOfRotation { get => false; set { } }

		public double LightPhaseOffset { get => config.LightPhaseOffset; set => config.LightPhaseOffset = value; }

		/// <summary>
		/// Hands back the same wrapped instance, so changes made through it show through the
		/// wrapper too.
		/// </summary>
		public IStrobeBalanceConfig ToIStrobeBalanceConfig()
		{
			return config;
		}

		public void Complete()
		{
			// Off the UI thread, Complete reposts itself with BeginInvoke and returns at once. The
			// callback then runs later on the control's thread, so it may not have run by the time
			// Complete returns.
			if (invokable.InvokeRequired)
			{
				invokable.BeginInvoke(new MethodInvoker(Complete));
				return;
			}
			onComplete(config);
		}

	}

}
