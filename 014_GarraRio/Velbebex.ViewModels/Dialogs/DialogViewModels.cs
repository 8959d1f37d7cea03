/*
 * Small view-models for modal dialogs, each built from a title, message text and Action callbacks
 * that its commands run. Most derive from MessageViewModelBase. A command runs its callback first
 * and then ends the dialog, either by setting HasFinished or by calling Dispose, so the callback
 * has already run by the time the dialog is finished. Lists handed in (probes, offsets, trips,
 * tabs, recent files) are copied when the view-model is built, so later changes to the caller's
 * sequence do not show. Every Action callback is called through ?.Invoke, so any of them may be
 * passed as null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>A message that the user acknowledges with Continue; the dialog closes when the view-model is disposed.</summary>
    public sealed class ContinueViewModel : MessageViewModelBase
    {
        /// <summary>
        /// Continue runs onContinue and then disposes. Close only disposes, so only Continue
        /// triggers the caller's follow-up.
        /// </summary>
        public ContinueViewModel(string title, string messageText, Action onContinue = null)
            : base(title, messageText)
        {
            Continue = new RelayCommand(() =>
            {
                onContinue?.Invoke();
                Dispose();
            });
            Close = new RelayCommand(Dispose);
        }

        public ICommand Continue { get; }

        public ICommand Close { get; }
    }

    /// <summary>
    ///     A message shown while a task runs. The task reports its fraction done through <see cref="Report" />
    ///     and ends the dialog with <see cref="Finish" />; Cancel asks the task to stop.
    /// </summary>
    public class ProgressViewModel : MessageViewModelBase
    {
        /// <summary>
        /// Holds the value as Report stores it, already clamped.
        /// </summary>
        private double progress;
        private bool isCancelled;

        public ProgressViewModel(string title, string messageText, Action onCancel = null)
            : base(title, messageText)
        {
            // IsCancelled is set before onCancel runs, so the callback, and any task polling
            // IsCancelled, already sees true. Finish then ends the dialog at once, without waiting
            // for the task to stop.
            CancelCommand = new RelayCommand(() =>
            {
                IsCancelled = true;
                onCancel?.Invoke();
                Finish();
            });
        }

        /// <summary>Fraction done, 0 to 1.</summary>
        public double Progress
        {
            get => progress;
            private set => SetProperty(ref progress, value);
        }

        public bool IsCancelled
        {
            get => isCancelled;
            private set => SetProperty(ref isCancelled, value);
        }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Clamps into 0..1 before storing. Report(1.3) stores 1 and Report(-0.2) stores 0, so a
        /// task that overshoots cannot push the bar past its ends.
        /// </summary>
        public void Report(double fraction) => Progress = Math.Max(0, Math.Min(1, fraction));

        /// <summary>
        /// Only sets HasFinished and leaves IsCancelled as it is, so after the dialog ends the
        /// caller tells cancellation from completion by IsCancelled.
        /// </summary>
        public void Finish() => HasFinished = true;
    }

    /// <summary>A progress dialog that shows a spinner instead of a fraction.</summary>
    public sealed class SpinnerViewModel : ProgressViewModel
    {
        /// <summary>
        /// Adds no behaviour: Report, Finish and Cancel work exactly as in ProgressViewModel.
        /// </summary>
        public SpinnerViewModel(string title, string messageText, Action onCancel = null)
            : base(title, messageText, onCancel)
        {
        }
    }

    /// <summary>A confirmation whose Yes is allowed only while the input it confirms is valid.</summary>
    public sealed class ValidationConfirmationViewModel : MessageViewModelBase
    {
        /// <summary>
        /// isValid becomes the Yes command's can-execute check, so Yes is enabled only while it
        /// returns true; Cancel has no condition.
        /// </summary>
        public ValidationConfirmationViewModel(string title, string messageText, Func<bool> isValid, Action onYes, Action onCancel = null)
            : base(title, messageText)
        {
            Yes = new RelayCommand(() =>
            {
                onYes?.Invoke();
                Dispose();
            }, isValid);
            Cancel = new RelayCommand(() =>
            {
                onCancel?.Invoke();
                Dispose();
            });
        }

        public ICommand Yes { get; }

        public ICommand Cancel { get; }
    }

    /// <summary>Tells that the device in use has been disconnected; Reconnect looks for it again.</summary>
    public sealed class DeviceLostViewModel : MessageViewModelBase
    {
        /// <summary>
        /// The device name is both the title and part of the text: for "Demo" the message reads
        /// "The connection to Demo has been lost."
        /// </summary>
        public DeviceLostViewModel(string deviceName, Action reconnect)
            : base(deviceName, $"The connection to {deviceName} has been lost.")
        {
            DeviceName = deviceName;
            // HasFinished is set only after reconnect returns, so if reconnect throws, the dialog
            // stays open.
            Reconnect = new RelayCommand(() =>
            {
                reconnect?.Invoke();
                HasFinished = true;
            });
        }

        public string DeviceName { get; }

        public ICommand Reconnect { get; }
    }

    /// <summary>Lists the probes whose power supply is short; Acknowledge closes it.</summary>
    public sealed class PowerIssuesViewModel : MessageViewModelBase
    {
        public PowerIssuesViewModel(IEnumerable<KeyValuePair<string, ProbePowerState>> probes)
            : base("Power issues", "Some probes do not get the power they need.")
        {
            // ToList copies the pairs now; a null probes sequence throws ArgumentNullException
            // here.
            Probes = probes.ToList();
            Acknowledge = new RelayCommand(() => HasFinished = true);
        }

        public IReadOnlyList<KeyValuePair<string, ProbePowerState>> Probes { get; }

        public ICommand Acknowledge { get; }
    }

    /// <summary>Pages of a lightbox shown as tabs, walked with Back and Next and ended with Confirm.</summary>
    public sealed class TabbedLightboxViewModel : MessageViewModelBase
    {
        private int selectedIndex;

        public TabbedLightboxViewModel(string title, IEnumerable<ViewModelBase> tabs, Action onConfirm)
            : base(title, string.Empty)
        {
            // The tabs are copied into a new collection, and SelectedIndex starts at 0, the first
            // tab.
            Tabs = new ObservableCollection<ViewModelBase>(tabs);
            // Back is enabled only past the first tab and Next only before the last. With three
            // tabs, Back is disabled at index 0 and Next at index 2.
            Back = new RelayCommand(() => SelectedIndex--, () => SelectedIndex > 0);
            Next = new RelayCommand(() => SelectedIndex++, () => SelectedIndex < Tabs.Count - 1);
            Confirm = new RelayCommand(() =>
            {
                onConfirm?.Invoke();
                HasFinished = true;
            });
        }

        public ObservableCollection<ViewModelBase> Tabs { get; }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // Clamps into 0..Tabs.Count-1. With three tabs, setting 5 stores 2 and setting -1
                // stores 0; with no tabs, Min gives -1 or less and Max lifts it to 0. The casts
                // are needed because ICommand has no RaiseCanExecuteChanged; they run only when
                // SetProperty returns true, so the view re-queries Back and Next after a real
                // move.
                if (SetProperty(ref selectedIndex, Math.Max(0, Math.Min(Tabs.Count - 1, value))))
                {
                    ((RelayCommand)Back).RaiseCanExecuteChanged();
                    ((RelayCommand)Next).RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand Back { get; }

        public ICommand Next { get; }

        public ICommand Confirm { get; }
    }

    /// <summary>Offers a newer version of the application; Cancel dismisses the offer.</summary>
    public sealed class UpdateDialogViewModel : MessageViewModelBase
    {
        public UpdateDialogViewModel(string currentVersion, string newVersion, Action download)
            : base("Update available", $"Version {newVersion} is available (you have {currentVersion}).")
        {
            CurrentVersion = currentVersion;
            NewVersion = newVersion;
            // Download runs the caller's download and then disposes. Cancel only disposes.
            DownloadCommand = new RelayCommand(() =>
            {
                download?.Invoke();
                Dispose();
            });
            CancelCommand = new RelayCommand(Dispose);
        }

        public string CurrentVersion { get; }

        public string NewVersion { get; }

        public ICommand DownloadCommand { get; }

        public ICommand CancelCommand { get; }
    }

    /// <summary>Asks whether anonymous usage statistics may be sent; the answer goes to <paramref name="answer" />.</summary>
    public sealed class UsageStatisticsNotificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Nothing in this class sets this to true; it is set from outside, and Answer clears it.
        /// </summary>
        private bool dialogOpen;

        public UsageStatisticsNotificationViewModel(Action<bool> answer)
        {
            Allow = new RelayCommand(() => Answer(answer, true));
            Deny = new RelayCommand(() => Answer(answer, false));
        }

        /// <summary>True while the notification is shown.</summary>
        public bool DialogOpen
        {
            get => dialogOpen;
            set => SetProperty(ref dialogOpen, value);
        }

        public ICommand Allow { get; }

        public ICommand Deny { get; }

        /// <summary>
        /// Allow and Deny differ only in the bool they pass. The notification is closed first, then
        /// the answer is handed on, and the view-model is disposed last.
        /// </summary>
        private void Answer(Action<bool> answer, bool allowed)
        {
            DialogOpen = false;
            answer?.Invoke(allowed);
            Dispose();
        }
    }
}

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>Asks to disconnect the probes before the zero offset of the channels is measured.</summary>
    public sealed class ZeroOffsetConfirmationViewModel : MessageViewModelBase
    {
        /// <summary>
        /// HasFinished is set only after runZeroOffset returns. Cancel finishes without running it.
        /// </summary>
        public ZeroOffsetConfirmationViewModel(Action runZeroOffset)
            : base("Zero offset", "Disconnect all inputs, then continue to measure the zero offset of each channel.")
        {
            Continue = new RelayCommand(() =>
            {
                runZeroOffset?.Invoke();
                HasFinished = true;
            });
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public ICommand Continue { get; }

        public ICommand Cancel { get; }
    }

    /// <summary>The offsets measured for each channel.</summary>
    public sealed class ZeroOffsetResultsViewModel : MessageViewModelBase
    {
        public ZeroOffsetResultsViewModel(IEnumerable<KeyValuePair<string, double>> offsets)
            : base("Zero offset", "The zero offset of each channel:")
        {
            // The offsets are copied once; Cancel is the very same command as Continue, so either
            // button only closes the dialog.
            Offsets = offsets.ToList();
            Continue = new RelayCommand(() => HasFinished = true);
            Cancel = Continue;
        }

        public IReadOnlyList<KeyValuePair<string, double>> Offsets { get; }

        public ICommand Continue { get; }

        public ICommand Cancel { get; }
    }
}

namespace Velbebex.ViewModels.Dialogs.Overvoltage
{
    /// <summary>The overvoltage trips of one channel.</summary>
    public sealed class ChannelOvervoltageTripItemViewModel : ViewModelBase
    {
        /// <summary>
        /// TripState is text chosen from the flag: true gives "Tripped", false "Normal". The count
        /// and temperature are stored unchanged.
        /// </summary>
        public ChannelOvervoltageTripItemViewModel(string channelName, int tripCount, double pocoTheta, bool tripped)
        {
            ChannelName = channelName;
            TripCount = tripCount;
            PocoTheta = pocoTheta;
            TripState = tripped ? "Tripped" : "Normal";
        }

        public string ChannelName { get; }

        public int TripCount { get; }

        /// <summary>Temperature of the protection circuit, °C.</summary>
        public double PocoTheta { get; }

        public string TripState { get; }
    }

    /// <summary>Shows the channels whose overvoltage protection tripped; Reset clears the tripped state.</summary>
    public sealed class OvervoltageResetConfirmationViewModel : MessageViewModelBase
    {
        public OvervoltageResetConfirmationViewModel(IEnumerable<ChannelOvervoltageTripItemViewModel> trips, Action reset)
            : base("Overvoltage protection", "The overvoltage protection of these channels has tripped.")
        {
            // The trip items are copied into the dialog's own collection. Reset runs the caller's
            // reset, then finishes the dialog.
            OvervoltageTripsViewModels = new ObservableCollection<ChannelOvervoltageTripItemViewModel>(trips);
            ResetCommand = new RelayCommand(() =>
            {
                reset?.Invoke();
                HasFinished = true;
            });
        }

        public ObservableCollection<ChannelOvervoltageTripItemViewModel> OvervoltageTripsViewModels { get; }

        public ICommand ResetCommand { get; }
    }
}

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>The recently opened data files, newest first; Open loads the chosen one.</summary>
    public sealed class RecentFilesDialogViewModel : MessageViewModelBase
    {
        public RecentFilesDialogViewModel(IEnumerable<string> recentFiles, Action<string> open)
            : base("Recent files", string.Empty)
        {
            // System.IO.File is written out because, inside the namespace
            // Velbebex.ViewModels.Dialogs.File, a bare File would name that namespace. The filter
            // keeps the given order and drops paths that do not exist at this moment; File.Exists
            // also returns false for null or empty entries.
            RecentFiles = new ObservableCollection<string>(recentFiles.Where(System.IO.File.Exists));
            Open = new RelayCommand<string>(path =>
            {
                // A null or empty path is ignored and the dialog stays open.
                if (string.IsNullOrEmpty(path))
                    return;
                open?.Invoke(path);
                HasFinished = true;
            });
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public ObservableCollection<string> RecentFiles { get; }

        public ICommand Open { get; }

        public ICommand Cancel { get; }
    }
}
