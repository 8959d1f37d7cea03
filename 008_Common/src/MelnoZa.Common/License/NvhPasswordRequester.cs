using System.Windows.Forms;
using Velbebex.Windows.Controls;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.License
{
    /// <summary>
    /// Shows the NVH licence-key prompt. An instance built without arguments has no owner or
    /// licensing, so requesting or clearing does nothing.
    /// </summary>
    public class NvhPasswordRequester
    {
        private readonly IWin32Window owner;
        private readonly Licensing licensing;
        private object passwordDialog; // the PasswordInputDialog (WPF) while it is open; held as object so the class loads where WPF is absent

        internal NvhPasswordRequester()
        {
        }

        internal NvhPasswordRequester(IWin32Window owner, Licensing licensing)
        {
            this.owner = owner;
            this.licensing = licensing;
        }

        internal void RequestPassword()
        {
            if (licensing == null || owner == null)
            {
                return;
            }

            // A stored value that parses as true suppresses the prompt. '&' evaluates both sides;
            // a missing or unparsable value leaves doNotShow false.
            if (bool.TryParse(Preferences.Instance.GetValue(EncodedStrings.Get(20185), null)?.Trim(), out bool doNotShow) & doNotShow)
            {
                return;
            }

            ShowPasswordDialog();
        }

        // a method of its own: the runtime loads the (WPF) dialog type when it first compiles a method naming it
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPasswordDialog()
        {
            passwordDialog = new PasswordInputDialog(
                owner,
                Resources.Message_ConnectBncPlusOrEnterLicenseKey,
                Resources.Message_BncPlusOrLicenseKeyRequired,
                true,
                new PasswordInputDialog.PasswordValid(licensing.ValidatePassword));
            ((PasswordInputDialog)passwordDialog).Show(new PasswordInputDialog.DialogResponse(OnDialogResponse));
        }

        internal void Cancel()
        {
            // Does nothing if no dialog was opened; the field is cleared either way.
            PasswordInputDialog dialog = (PasswordInputDialog)passwordDialog;
            if (dialog != null)
            {
                dialog.Cancel();
            }
            passwordDialog = null;
        }

        /// <summary>Closes the prompt if it is open.</summary>
        internal void CloseForm()
        {
            if (passwordDialog != null)
            {
                Cancel();
            }
        }

        /// <summary>The device holds no NVH licence: drop any open prompt and ask for a key again.</summary>
        internal void ClearLicense()
        {
            if (licensing == null || owner == null)
            {
                return;
            }

            CloseForm();
            RequestPassword();
        }

        private void OnDialogResponse(bool? result)
        {
            // A null result, a dialog closed without an answer, counts as not accepted.
            if (result.GetValueOrDefault())
            {
                licensing.OnPasswordAccepted();
                return;
            }

            // The "do not show again" choice is stored only when the key is not accepted, as
            // "True" or "False" text.
            bool doNotShowAgain = ((PasswordInputDialog)passwordDialog).DoNotShowAgainSelected;
            Preferences.Instance[EncodedStrings.Get(20299)] = doNotShowAgain.ToString();
        }
    }
}
