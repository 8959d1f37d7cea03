using System;

using Velbebex.Common.Types.Messaging;

namespace Velbebex.Interfaces.UI.UIMessages
{
    /// <summary>Whether a confirmation offers "do not show this again".</summary>
    public enum DoNotDisplayAgainOption
    {
        Hide,
        Show
    }

    /// <summary>Shows messages and confirmations to the user.</summary>
    public interface IMessageService
    {
        void ShowMessage(MessageType messageType, string message);

        void ShowMessage(MessageType messageType, string message, string doNotDisplayAgainResourceId, bool doNotDisplayAgain, Action<bool> onAnswer);

        void ShowConfirmation(string title, string message, DoNotDisplayAgainOption doNotDisplayAgainOption, Action onYes, Action onNo, Action onCancel);
    }
}
