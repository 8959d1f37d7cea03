/*
 * Defines what a balancing analyser exposes to the rest of the program: device controller,
 * configuration, step controller, run state, RPM and progress, signal validity flags, captured
 * signals, phase vectors, weight placement points and print data. It raises property change
 * notifications and can be disposed. IDualBalanceAnalyser extends it with a second set of phase
 * points and weight placements.
 */
using MelnoZa.Common.Capture;
using Velbebex.Devices;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PropshaftBalancing.Analyser.Common
{
    public interface IBalanceAnalyser : INotifyPropertyChanged, IDisposable
    {
        BaseDeviceController? Controller { get; set; }
        bool HasPrintData { get; }
        bool PrintingSupported { get; }
        BalancingPrintResult? PrintResult { get; }
        IBalanceConfig Config { get; }
        StepController StepController { get; }
        public bool Running { get; set; }
        public int CurrentRPM { get; }
        public int PercentageComplete { get; }
        public bool StrobeSignalValid { get; }
        public bool VibrationSignalValid { get; }
        public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints { get; set; }
        public List<WeightPlacementPoint> WeightPlacementPoints { get; set; }
        public SignalF? VibrationSignal { get; set; }
        public SignalF? StrobeSignal { get; set; }
        public SignalF? FFTSignal { get; set; }
        public List<Action> RefreshMethods { get; }
        void SetupDevice(IConverter converter);
        void Reset();
    }

    /// <summary>
    /// Internal, so the second-set members are visible only inside this assembly.
    /// </summary>
    internal interface IDualBalanceAnalyser : IBalanceAnalyser
    {
        public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints2 { get; set; }
        public List<WeightPlacementPoint> WeightPlacementPoints2 { get; set; }
    }
}
