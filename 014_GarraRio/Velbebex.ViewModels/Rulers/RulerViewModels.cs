using System;
using System.Windows.Input;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Rulers
{
    /// <summary>One phase ruler: its position in the cycle (degrees, or the unit chosen) and the width of its title.</summary>
    public sealed class PhaseRulerViewModel : ViewModelBase
    {
        private double position;

        public PhaseRulerViewModel(string title, double position)
        {
            Title = title;
            this.position = position;
        }

        public string Title { get; }

        public double TitleWidth { get; set; } = 60;

        public double Position
        {
            get => position;
            set => SetProperty(ref position, value);
        }
    }

    /// <summary>The unit the phase rulers are shown in, and how many parts a cycle is cut into.</summary>
    public sealed class PhaseUnitsViewModel : ViewModelBase
    {
        private string unit = "Degrees";
        private int partitions = 4;

        public string[] Units { get; } = { "Degrees", "Radians", "Percent" };

        public string Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }

        public int Partitions
        {
            get => partitions;
            set => SetProperty(ref partitions, Math.Max(1, value));
        }

        /// <summary>The size of a whole cycle in the unit.</summary>
        public double CycleSize => unit switch
        {
            "Radians" => 2 * Math.PI,
            "Percent" => 100,
            _ => 360
        };
    }

    /// <summary>
    ///     The phase rulers: a lower and an upper ruler marking one cycle of the waveform, which then reads
    ///     in degrees (or the unit chosen) between them; whether the readings wrap at a whole cycle.
    /// </summary>
    public sealed class PhaseRulersViewModel : ViewModelBase
    {
        private bool wrap = true;

        public PhaseRulersViewModel()
        {
            PhaseUnitsViewModel = new PhaseUnitsViewModel();
            LowerRulerViewModel = new PhaseRulerViewModel("Lower", 0);
            UpperRulerViewModel = new PhaseRulerViewModel("Upper", PhaseUnitsViewModel.CycleSize);
            ToggleWrap = new RelayCommand(() => Wrap = !Wrap);
        }

        public PhaseUnitsViewModel PhaseUnitsViewModel { get; }

        public PhaseRulerViewModel LowerRulerViewModel { get; }

        public PhaseRulerViewModel UpperRulerViewModel { get; }

        public bool Wrap
        {
            get => wrap;
            set => SetProperty(ref wrap, value);
        }

        public ICommand ToggleWrap { get; }
    }
}
