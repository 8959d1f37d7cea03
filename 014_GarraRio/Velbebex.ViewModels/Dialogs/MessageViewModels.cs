/*
 * The base of the message dialogs holds the title and text, and only derived classes may set
 * HasFinished. MessageViewModel finishes when the view sets MessageDismissed to true.
 * ConfirmationViewModel finishes on its first answer and ignores any later one.
 */
using System;
using System.Windows.Input;

using Velbebex.Common.Types.Messaging;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>Base of the message dialogs: the text and whether the user has answered.</summary>
    public abstract class MessageViewModelBase : ViewModelBase
    {
        private bool hasFinished;

        protected MessageViewModelBase(string title, string messageText)
        {
            Title = title;
            MessageText = messageText;
        }

        public string Title { get; }

        public string MessageText { get; }

        /// <summary>True once the user has answered; the dialog then closes.</summary>
        public bool HasFinished
        {
            get => hasFinished;
            protected set => SetProperty(ref hasFinished, value);
        }
    }

    /// <summary>A message with one button that dismisses it.</summary>
    public sealed class MessageViewModel : MessageViewModelBase
    {
        private bool messageDismissed;

        public MessageViewModel(MessageType messageType, string messageText, string arg1 = null)
            : base(messageType.ToString(), messageText)
        {
            MessageType = messageType;
            Arg1 = arg1;
        }

        public MessageType MessageType { get; }

        /// <summary>The value put into the message text's format, if any.</summary>
        public string Arg1 { get; }

        public string VmAction1 => "OK";

        public string VmPrimary1Ttip => "Close this message";

        public bool MessageDismissed
        {
            get => messageDismissed;
            set
            {
                // Only a change to true finishes the dialog. Setting it back to false leaves
                // HasFinished true, and setting true again does nothing because SetProperty then
                // returns false.
                if (SetProperty(ref messageDismissed, value) && value)
                    HasFinished = true;
            }
        }
    }

    /// <summary>A question answered with Yes, No or Cancel, optionally with "do not show this again".</summary>
    public sealed class ConfirmationViewModel : MessageViewModelBase
    {
        private bool doNotDisplayAgain;

        public ConfirmationViewModel(string title, string messageText, DoNotDisplayAgainOption doNotDisplayAgainOption, Action onYes, Action onNo, Action onCancel)
            : base(title, messageText)
        {
            // Only the Show option displays the checkbox; any other value hides it.
            ShowDoNotDisplayAgain = doNotDisplayAgainOption == DoNotDisplayAgainOption.Show;
            Yes = new RelayCommand(() => Answer(onYes));
            No = new RelayCommand(() => Answer(onNo));
            Cancel = new RelayCommand(() => Answer(onCancel));
        }

        public bool ShowDoNotDisplayAgain { get; }

        public bool DoNotDisplayAgain
        {
            get => doNotDisplayAgain;
            set => SetProperty(ref doNotDisplayAgain, value);
        }

        public ICommand Yes { get; }

        public ICommand No { get; }

        public ICommand Cancel { get; }

        private void Answer(Action action)
        {
            // The guard, together with setting HasFinished before the callback, makes every answer
            // after the first do nothing, including one raised from inside that callback. Each
            // dialog therefore runs at most one action and then disposes.
            if (HasFinished)
                return;

            HasFinished = true;
            action?.Invoke();
            Dispose();
        }
    }
}
