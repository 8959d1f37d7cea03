/*
 * Gives an analyser that supports no printing and does nothing with incoming signals or device
 * setup. Its constructor is protected, so callers go through CreateInstance, which runs
 * InstanceConstructionComplete on the base class once the object is built.
 */
using System;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using Velbebex.Devices;
using PropshaftBalancing.Analyser.Common;
using BrivaVik.Signals;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Analyser
{
    public class TrialWeightBalanceAnalyser : BaseBalanceAnalyser
    {
        #region Constructors

        protected TrialWeightBalanceAnalyser(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi,
            IBalanceConfig configuration, IWeightPlacement weightPlacement)
            : base(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement)
        {
        }
        #endregion Constructors

        #region Properties

        public override bool HasPrintData
        {
            get { return false; }
        }

        public override bool PrintingSupported
        {
            get { return false; }
        }

        public override Printing.BalancingPrintResult PrintResult => null;
        #endregion Properties

        #region Methods
        /// <summary>
        /// Constructs first and then calls InstanceConstructionComplete, so that setup runs only on
        /// a fully constructed object.
        /// </summary>
        public static TrialWeightBalanceAnalyser CreateInstance(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi,
            IBalanceConfig configuration, IWeightPlacement weightPlacement)
        {
            var r = new TrialWeightBalanceAnalyser(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement);
            r.InstanceConstructionComplete();
            return r;
        }

        /// <summary>
        /// Vibration and strobe signals are accepted and ignored, so this analyser never produces
        /// results.
        /// </summary>
        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
        }

        public override void SetupDevice(IConverter converter)
        {
        }
        #endregion Methods
    }
}
