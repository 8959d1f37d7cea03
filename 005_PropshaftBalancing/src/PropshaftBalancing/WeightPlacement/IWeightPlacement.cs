/*
 * Defines weight placement: the weights list, description and setup text, setting and removing the
 * trial weight, taking a calibration vector, formatting weights and imbalance, and checking final
 * imbalance against limits.
 */
using Velbebex.Automotive.DSP;
using System.Collections.Generic;

namespace PropshaftBalancing.WeightPlacement
{
    public interface IWeightPlacement
    {
        public List<WeightPlacementPoint> Weights { get; }
        public string WeightPlacementDescription { get; }
        public string SetupText { get; }
        double SetTrialAngle(double trialAngle);
        string GetTrialWeightText();
        string GetRemoveTrialWeightText();
        void RemoveTrial();
        void SetCalibrationVector(Vector vector);
        string FormatWeight(double weightInGrams);
        string FormatImbalance(double weightInGrams);
        string FormatImbalanceNoScale(double imbalance);
        bool IsFinalImbalanceTooHigh(double weightInGrams);
        bool IsFinalImbalanceTooLow(double weightInGrams);
        void Reset();
    }
}
