/*
 * Turns message and confirmation requests into modal dialogs through the dialog service resolved
 * from the container. Confirmations remember, for this instance's life, each title and message
 * pair whose "do not display again" box was ticked on Yes, and answer those at once.
 */
using System;
using System.Collections.Generic;

using Velbebex.Common.Types.Messaging;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.Services
{
    /// <summary>
    ///     Shows messages and confirmations through the dialog service. A confirmation whose "do not show
    ///     this again" was ticked is answered Yes at once for the rest of the session.
    /// </summary>
    public sealed class MessageService : IMessageService
    {
        /// <summary>
        /// Holds keys built as title + "\n" + message.
        /// </summary>
        private readonly HashSet<string> notAgain = new HashSet<string>();

        /// <summary>
        /// Resolved on each use, so a dialog service registered later is still found.
        /// </summary>
        private static IDialogService DialogService => VelbebexIoC.Default.Resolve<IDialogService>(nameof(MessageService));

        public void ShowMessage(MessageType messageType, string message)
        {
            DialogService.ShowModal(new MessageViewModel(messageType, message));
        }

        public void ShowMessage(MessageType messageType, string message, string doNotDisplayAgainResourceId, bool doNotDisplayAgain, Action<bool> onAnswer)
        {
            // The message type's name becomes the title; onAnswer gets true for Yes and false for
            // No or Cancel.
            ShowConfirmation(messageType.ToString(), message, doNotDisplayAgain ? DoNotDisplayAgainOption.Show : DoNotDisplayAgainOption.Hide,
                () => onAnswer(true), () => onAnswer(false), () => onAnswer(false));
        }

        public void ShowConfirmation(string title, string message, DoNotDisplayAgainOption doNotDisplayAgainOption, Action onYes, Action onNo, Action onCancel)
        {
            // For example, title "Delete" and message "Sure?" give "Delete\nSure?"; the same text
            // under another title counts separately.
            var key = title + "\n" + message;
            lock (notAgain)
                if (notAgain.Contains(key))
                {
                    onYes?.Invoke();
                    return;
                }

            // Declared first so the Yes callback can read the box's state when Yes is chosen.
            ConfirmationViewModel viewModel = null;
            viewModel = new ConfirmationViewModel(title, message, doNotDisplayAgainOption, () =>
            {
                // Only Yes records the key; after No or Cancel the dialog appears again next time.
                if (viewModel.DoNotDisplayAgain)
                    lock (notAgain)
                        notAgain.Add(key);
                onYes?.Invoke();
            }, onNo, onCancel);
            DialogService.ShowModal(viewModel);
        }
    }
}
