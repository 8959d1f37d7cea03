/*
 * Shows a modeless password prompt that reports its result through a callback: true after OK with
 * input the supplied validator accepts, and false on Cancel or any other close. The validator also
 * enables or disables OK on every edit. The owner may be a WPF window or a Windows Forms window
 * handle.
 */
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace Velbebex.Windows.Controls;

/// <summary>
/// Interaction logic for PasswordInputDialog.xaml
/// </summary>
public partial class PasswordInputDialog : Window
{

    #region Members

    public delegate void DialogResponse(bool? result);

    public delegate bool PasswordValid(string? text);

    private readonly PasswordValid passwordValidator;
    /// <summary>
    /// This is null until Show(callback) sets it, and it is reset to null after reporting so no
    /// second result follows.
    /// </summary>
    private DialogResponse? dialogResponse;
    private bool doNotShowAgainSelected;

    #endregion Members

    #region Constructor

    public PasswordInputDialog(string prompt, string title, bool doNotShowAgainVisible, PasswordValid passwordValidator)
    {
        this.InitializeComponent();
        this.Prompt.Text = prompt;
        this.Title = title;
        this.DoNotShowAgain.Visibility = doNotShowAgainVisible ? Visibility.Visible : Visibility.Collapsed;
        this.passwordValidator = passwordValidator;
        // Reports false when the window closes some other way, such as from the title bar. OK and
        // Cancel clear the callback first, so this adds nothing after them.
        this.Closed += (_, _) => this.dialogResponse?.Invoke(false);
        // Lets keyboard input reach this modeless WPF window when it runs from a Windows Forms
        // message loop.
        ElementHost.EnableModelessKeyboardInterop(this);
    }

    public PasswordInputDialog(Window owner, string prompt, string title, bool doNotShowAgainVisible, PasswordValid passwordValidator) : this(prompt, title, doNotShowAgainVisible, passwordValidator)
    {
        this.Owner = owner;
    }

    public PasswordInputDialog(System.Windows.Forms.IWin32Window owner, string prompt, string title, bool doNotShowAgainVisible, PasswordValid passwordValidator) : this(prompt, title, doNotShowAgainVisible, passwordValidator)
    {
        new WindowInteropHelper(this).Owner = owner.Handle;
    }

    #endregion Constructor

    public bool DoNotShowAgainSelected
    {
        get => this.doNotShowAgainSelected;
        set => this.doNotShowAgainSelected = value;
    }

    public void Show(DialogResponse dialogResponseCallback)
    {
        this.dialogResponse = dialogResponseCallback;
        this.Show();
    }

    public void Cancel()
    {
        this.dialogResponse?.Invoke(false);
        this.dialogResponse = null;
        this.Close();
    }

    #region Event Handlers

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        // The input is validated again here, so invalid input never reports true even if OK is
        // still enabled.
        if (!this.passwordValidator(this.Input.Text))
        {
            return;
        }

        this.dialogResponse?.Invoke(true);
        this.dialogResponse = null;
        this.Close();
    }

    private void Input_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        this.OK.IsEnabled = this.passwordValidator(this.Input.Text);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        this.Cancel();
    }

    private void DoNotShowAgain_Checked(object sender, RoutedEventArgs e)
    {
        // GetValueOrDefault turns an indeterminate (null) state into false.
        this.DoNotShowAgainSelected = this.DoNotShowAgain.IsChecked.GetValueOrDefault();
    }

    #endregion
}
