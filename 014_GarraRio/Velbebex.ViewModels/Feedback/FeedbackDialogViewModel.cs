using System;
using System.Collections.Generic;
using System.Windows.Input;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Feedback
{
    /// <summary>
    ///     The feedback form: title, description and the sender's address, with the help links shown beside
    ///     it. Send hands the form to the sender given by the caller, then closes the dialog.
    /// </summary>
    public sealed class FeedbackDialogViewModel : ViewModelBase
    {
        private string feedbackTitle = string.Empty;
        private string feedbackDescription = string.Empty;
        private string feedbackFromAddress = string.Empty;

        public FeedbackDialogViewModel(Action<FeedbackDialogViewModel> send)
        {
            DialogClosedCommand = new RelayCommand(() =>
            {
                if (!string.IsNullOrWhiteSpace(Feedback_Title) || !string.IsNullOrWhiteSpace(Feedback_Description))
                    send?.Invoke(this);
                Dispose();
            });
        }

        public string Feedback_Title
        {
            get => feedbackTitle;
            set => SetProperty(ref feedbackTitle, value ?? string.Empty);
        }

        /// <summary>The title as the e-mail subject of the feedback.</summary>
        public string VmEmailTitle
        {
            get => Feedback_Title;
            set
            {
                Feedback_Title = value;
                RaisePropertyChanged();
            }
        }

        public string Feedback_Description
        {
            get => feedbackDescription;
            set => SetProperty(ref feedbackDescription, value ?? string.Empty);
        }

        public string Feedback_FromAddress
        {
            get => feedbackFromAddress;
            set => SetProperty(ref feedbackFromAddress, value ?? string.Empty);
        }

        // The help links are the OEM's; this build names none.
        public IReadOnlyList<string> CommunityLinks { get; } = Array.Empty<string>();

        public IReadOnlyList<string> SupportLinks { get; } = Array.Empty<string>();

        public IReadOnlyList<string> DistributorLinks { get; } = Array.Empty<string>();

        public IReadOnlyList<string> ReportLinks { get; } = Array.Empty<string>();

        public ICommand DialogClosedCommand { get; }
    }
}
