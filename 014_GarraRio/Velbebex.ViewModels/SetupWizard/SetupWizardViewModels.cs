using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>Whether the setup wizard has been completed in this session, and on which step it stands.</summary>
    public sealed class SetupWizardProgress
    {
        public bool HasCompleted { get; set; }

        public int LastStep { get; set; }
    }

    /// <summary>One step of the setup wizard: what to set up and whether it is done.</summary>
    public sealed class SetupWizardItemViewModel : ViewModelBase
    {
        private bool isCompleted;
        private bool isCurrent;

        public SetupWizardItemViewModel(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; }

        public string Description { get; }

        public bool IsCompleted
        {
            get => isCompleted;
            set => SetProperty(ref isCompleted, value);
        }

        public bool IsCurrent
        {
            get => isCurrent;
            set => SetProperty(ref isCurrent, value);
        }
    }

    /// <summary>Walks the user through the setup steps with Back, Next and Finish; the state is kept in <see cref="SetupWizardProgress" />.</summary>
    public sealed class SetupWizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every wizard created in the same process shares one progress object, and a
        /// reopened wizard resumes where the last one stood.
        /// </summary>
        private static readonly SetupWizardProgress SessionProgress = new SetupWizardProgress();
        private readonly SetupWizardProgress state;
        private int currentIndex;

        public SetupWizardViewModel(IEnumerable<SetupWizardItemViewModel> steps)
        {
            state = SessionProgress;
            Items = new ObservableCollection<SetupWizardItemViewModel>(steps);
            // Back is enabled from the second step on. Next is disabled on the last step, so
            // Finish is the way out from there.
            Back = new RelayCommand(() => Move(-1), () => currentIndex > 0);
            Next = new RelayCommand(() => Move(1), () => currentIndex < Items.Count - 1);
            // Finish has no can-execute check, so it is enabled on any step and marks every step
            // completed, not just those passed.
            Finish = new RelayCommand(() =>
            {
                foreach (var item in Items)
                    item.IsCompleted = true;
                state.HasCompleted = true;
                Dispose();
            });
            // Clamps the saved step into range. A LastStep of 5 with 3 items gives index 2. With
            // no items, Min gives -1 and Max lifts it to 0, and no item is marked current.
            currentIndex = Math.Max(0, Math.Min(state.LastStep, Items.Count - 1));
            if (Items.Count > 0)
                Items[currentIndex].IsCurrent = true;
        }

        public ObservableCollection<SetupWizardItemViewModel> Items { get; }

        /// <summary>
        /// Null when Items is empty.
        /// </summary>
        public SetupWizardItemViewModel CurrentItem => Items.ElementAtOrDefault(currentIndex);

        public ICommand Back { get; }

        public ICommand Next { get; }

        public ICommand Finish { get; }

        private void Move(int step)
        {
            var next = currentIndex + step;
            // Guards the ends as well, since a command can be executed without first checking
            // CanExecute.
            if (next < 0 || next >= Items.Count)
                return;

            Items[currentIndex].IsCurrent = false;
            // Only moving forward marks the step being left as completed; going back leaves its
            // flag as it was.
            if (step > 0)
                Items[currentIndex].IsCompleted = true;
            currentIndex = next;
            // Saved to the shared state so that a later wizard instance opens on this step.
            state.LastStep = next;
            Items[currentIndex].IsCurrent = true;
            // CurrentItem is computed, so its change has to be raised by hand along with the
            // command states.
            RaisePropertyChanged(nameof(CurrentItem));
            ((RelayCommand)Back).RaiseCanExecuteChanged();
            ((RelayCommand)Next).RaiseCanExecuteChanged();
        }
    }
}

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>One advanced option of a serial decoder (name, value and the values it may take).</summary>
    public sealed class AdvancedOptionItemViewModel : ViewModelBase
    {
        private string value;

        public AdvancedOptionItemViewModel(string name, string value, IEnumerable<string> choices = null)
        {
            Name = name;
            this.value = value;
            // Copied into a new list, so later changes to the source sequence are not seen. Null
            // gives an empty list and HasChoices false.
            Choices = choices?.ToList() ?? new List<string>();
        }

        public string Name { get; }

        public IReadOnlyList<string> Choices { get; }

        public bool HasChoices => Choices.Count > 0;

        public string Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }
    }
}

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits
{
    /// <summary>One failure limit of a measurement: whether it is checked and its value.</summary>
    public abstract class FailureLimitViewModelBase : ViewModelBase
    {
        private bool isEnabled;
        private double value;

        protected FailureLimitViewModelBase(string label, double value)
        {
            Label = label;
            this.value = value;
        }

        public string Label { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public double Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        /// <summary>Whether <paramref name="measured" /> passes this limit (always, while the limit is off).</summary>
        public abstract bool Passes(double measured);
    }

    public sealed class LowerLimitsViewModel : FailureLimitViewModelBase
    {
        public LowerLimitsViewModel(double value)
            : base("Lower limit", value)
        {
        }

        /// <summary>
        /// Inclusive: with Value 2.0, a measured 2.0 passes. While enabled, a NaN measurement
        /// fails, since NaN compares false.
        /// </summary>
        public override bool Passes(double measured) => !IsEnabled || measured >= Value;
    }

    public sealed class UpperLimitsViewModel : FailureLimitViewModelBase
    {
        public UpperLimitsViewModel(double value)
            : base("Upper limit", value)
        {
        }

        /// <summary>
        /// Inclusive: a measured value equal to Value passes.
        /// </summary>
        public override bool Passes(double measured) => !IsEnabled || measured <= Value;
    }

    /// <summary>The lower and upper failure limits of a measurement.</summary>
    public sealed class FailureLimitsViewModel : ViewModelBase
    {
        public FailureLimitsViewModel(double lower, double upper)
        {
            LowerLimits = new LowerLimitsViewModel(lower);
            UpperLimits = new UpperLimitsViewModel(upper);
        }

        public LowerLimitsViewModel LowerLimits { get; }

        public UpperLimitsViewModel UpperLimits { get; }

        /// <summary>
        /// Both limits must pass. With both off, every value passes. With both on and lower above
        /// upper, no value passes.
        /// </summary>
        public bool Passes(double measured) => LowerLimits.Passes(measured) && UpperLimits.Passes(measured);
    }
}
