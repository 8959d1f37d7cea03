using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Dal;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing.WeightPlacement
{
    /// <summary>
    /// A weight placement backend implementation that uses intuitive magnitude-angle style controls for free weight placement.
    /// </summary>
    public class FreeWeightPlacement : FreePlacementBase, IWeightPlacement
    {
        #region Texts

        private static readonly string TrialWeightVectorTextFormat = (Resources.FreeWeightPlacement_TrialWeightVectorTextFormat);
        private static readonly string WeightAngleVectorTextFormat = (Resources.FreeWeightPlacement_WeightAngleVectorTextFormat);
        private static readonly string WeightAngleTextFormat = (Resources.FreeWeightPlacement_WeightAngleTextFormat);
        private static readonly string TrialWeightTextFormat = (Resources.FreeWeightPlacement_TrialWeightTextFormat);
        private static readonly string RemoveTrialWeightTextFormat = (Resources.FreeWeightPlacement_RemoveTrialWeightTextFormat);

        #endregion

        private readonly Weights _weightLogic;
        private Vector _trialWeightVector;
        private WeightPlacementPoint _trialWeight;

        /// <summary>
        /// Instantiates a new instance of the <see cref="FreeWeightPlacement"/> class.
        /// </summary>
        /// <param name="config">A config that supports intuitive magnitude-angle style controls for free weight placement.</param>
        public FreeWeightPlacement(IFreeWeightBalanceConfig config) : base(config)
        {
            ArgumentNullException.ThrowIfNull(config);
            _weightLogic = new Weights(Config.AvailableWeights, config.MaxNumberOfNutsToStack);
            Weights = new List<WeightPlacementPoint>();
        }

        #region Properties

        /// <summary>
        /// Gets the setup text.
        /// </summary>
        public string SetupText => null;

        /// <summary>
        /// Gets (full) weight placement description.
        /// </summary>
        public string WeightPlacementDescription
        {
            get
            {
                StringBuilder sb = new();
                // The description only handles zero or one placement point; two or more throw.
                if (Weights.Count == 1)
                {
                    string angleText = string.Format(CultureInfo.CurrentCulture, WeightAngleTextFormat, Weights[0].Label);
                    // Both lines reuse the single point's label as the angle text. The magnitude
                    // comes from the stored calibration vector, so that vector must be set here.
                    sb.AppendLine(string.Format(CultureInfo.CurrentCulture, TrialWeightVectorTextFormat, FormatWeight(_trialWeightVector.Magnitude), angleText));
                    sb.AppendLine(string.Format(CultureInfo.CurrentCulture, WeightAngleVectorTextFormat, Weights[0].Weight, angleText));
                }
                else if (Weights.Count is 0)
                {
                    sb.AppendLine(Resources.NoWeightPlacement);
                }
                else
                {
                    throw new InvalidOperationException(Resources.Only0Or1WeightPlacement);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the weights for the current calibration vector.
        /// </summary>
        public List<WeightPlacementPoint> Weights { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the trial weight angle.
        /// </summary>
        /// <param name="trialAngle">The trial weight angle in radians.</param>
        /// <returns>The signed angle of the trial weight vector in degrees.</returns>
        public double SetTrialAngle(double trialAngle)
        {
            // Drop any earlier trial point first so repeated calls replace it instead of adding a
            // second one to Weights.
            RemoveTrial();
            // The label is in whole degrees after Scale, while the point keeps the raw radian
            // angle. For example, 0.5236 rad becomes 30 degrees before Scale and rounding.
            double roundedAngle = Math.Round(Scale(ProcessingFunctions.RadianToDegree(trialAngle)));
            // Only the Degrees unit gets the short unit name; every other angle unit falls back to
            // the generic degrees marker.
            string angleUnit = Config.AngleUnit is ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : Resources.Degrees_Marker;
            _trialWeight = new WeightPlacementPoint(trialAngle, $"{roundedAngle}{angleUnit}")
            {
                Color = TrialWeightColor,
                Weight = FormatWeight(Config.TrialWeight)
            };
            Weights.Add(_trialWeight);
            return _trialWeight.Phase;
        }

        /// <summary>
        /// Gets the trial weight text.
        /// </summary>
        /// <returns>The trial weight text.</returns>
        public string GetTrialWeightText()
        {
            // Requires SetTrialAngle since the last RemoveTrial or Reset; otherwise _trialWeight
            // is null and this throws.
            return PropshaftBalancing.Properties.Resources.microgram + " " + string.Format(CultureInfo.CurrentCulture, TrialWeightTextFormat, _trialWeight.Weight, _trialWeight.Label);
        }

        /// <summary>
        /// Gets the remove trial text.
        /// </summary>
        /// <returns>The remove trial text.</returns>
        public string GetRemoveTrialWeightText()
        {
            if (_trialWeight is not null)
            {
                return string.Format(CultureInfo.CurrentCulture, RemoveTrialWeightTextFormat, _trialWeight.Weight, _trialWeight.Label);
            }
            // With no trial weight there is nothing to remove, so the text is empty.
            return string.Empty;
        }

        /// <summary>
        /// Removes the trial weight.
        /// </summary>
        public void RemoveTrial()
        {
            if (_trialWeight != null)
            {
                Weights.Remove(_trialWeight);
                _trialWeight.Clear();
                _trialWeight = null;
            }
        }

        /// <summary>
        /// Sets the calibration vector.
        /// </summary>
        /// <param name="vector">The calibration vector.</param>
        public void SetCalibrationVector(Vector vector)
        {
            // This also drops a trial point from the list, but _trialWeight keeps its reference
            // until RemoveTrial runs.
            Weights.Clear();
            _trialWeightVector = vector;
            // A null vector leaves Weights empty; Reset relies on this to clear state.
            if (_trialWeightVector is null)
            {
                // need to clear
                return;
            }
            double roundedAngle = Math.Round(Scale(ProcessingFunctions.RadianToDegree(_trialWeightVector.Phase)));
            string angleUnit = Config.AngleUnit is ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : Resources.Degrees_Marker;
            string angleText = $"{roundedAngle}{angleUnit}";
            WeightPlacementPoint weightAngle = new(_trialWeightVector.Phase, angleText);
            // An empty result still adds the angle point, but without IdealWeight, Weight or
            // calibration color.
            double[] nuts = _weightLogic.GetCloseValue(_trialWeightVector.Magnitude);
            if (nuts.Length != 0)
            {
                // valid nuts found
                weightAngle.IdealWeight = _trialWeightVector.Magnitude;
                // Only the first two values are summed; any further entries are ignored. For
                // example, {5, 2.5} gives FormatWeight(7.5).
                weightAngle.Weight = FormatWeight(nuts.Length is 1 ? nuts[0] : nuts[0] + nuts[1]);
                weightAngle.Color = CalibrationWeightColor;
            }
            Weights.Add(weightAngle);
        }

        /// <summary>
        /// Resets the internal state.
        /// </summary>
        public void Reset()
        {
            // The trial point is cleared before the calibration vector and list are cleared.
            RemoveTrial();
            SetCalibrationVector(null);
        }

        #endregion
    }
}
