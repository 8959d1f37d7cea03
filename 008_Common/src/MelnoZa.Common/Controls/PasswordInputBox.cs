using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Rem = MelnoZa.Common.Properties.Resources;


namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// The PasswordInputBox contains the PasswordInputBox class, which replicates the vb.net InputBox function. 
    /// If the name is modified, PasswordInputBox.Show() must also be modified.
    /// </summary>
    public partial class PasswordInputBox : Form
    {
        /// <summary>
        /// Represents the method(s) to call when the User presses the OK button
        /// </summary>
        /// <param name="result">The results from the PasswordInputBox</param>
        public delegate void DialogResponse(InputBoxResult result);
        /// <summary>
        /// Represents the method(s) to check the validity of the password
        /// </summary>
        /// <param name="text">The password to be checked</param>
        /// <returns>true if the password complies with the rules</returns>
        public delegate bool PasswordValidDelegate(string text);
        /// <summary>
        /// Container for the details of the result of the user's response to the PasswordInputBox dialog.
        /// </summary>
        public struct InputBoxResult : IEquatable<InputBoxResult>
        {
            /// <summary>
            /// Value type holding the dialog outcome. Equality compares all three fields.
            /// </summary>
            DialogResult _ReturnCode;

            /// <summary>
            /// The return code for the user's response. If this is DialogResult.OK, the password is valid; otherwise the Password property will be empty.
            /// </summary>
            public DialogResult ReturnCode { get => _ReturnCode; set => _ReturnCode = value; }
            string _Text;
            /// <summary>
            /// The password that was entered by the user. This will be empty if the password was not valid.
            /// </summary>
            public string Text { get => _Text; set => _Text = value; }
            bool _DoNotShowThisAgain;
            /// <summary>
            /// Indicates whether the user does not want to see the dialog again.
            /// </summary>
            public bool DoNotShowThisAgain { get => _DoNotShowThisAgain; set => _DoNotShowThisAgain = value; }
            public InputBoxResult(DialogResult ReturnCode, string Text, bool DoNotShowThisAgain)
            {
                _ReturnCode = ReturnCode;
                _Text = Text;
                _DoNotShowThisAgain = DoNotShowThisAgain;
            }
            /// <summary>
            /// Returns a string representation of the InputBoxResult. Passwords are masked.
            /// </summary>
            /// <returns>string</returns>
            public readonly override string ToString()
            {
                // Output looks like "{ReturnCode = OK, Text = ••••••, DoNotShowThisAgain = False
                // }". The helper always returns true, so a space always comes before '}'.
                var builder = new StringBuilder().Append('{');
                
                if (ToString(builder))
                {
                    builder.Append(' ');
                }
                
                builder.Append('}');
                
                return builder.ToString();
            }
            private readonly bool ToString(StringBuilder builder)
            {
                builder.Append($"ReturnCode = ");
                builder.Append($"{ReturnCode}");
                builder.Append($", Text = ");
                // A fixed mask is written regardless of Text, so neither the password nor its
                // length appears in the output.
                builder.Append($"••••••");
                builder.Append($", DoNotShowThisAgain = ");
                builder.Append($"{DoNotShowThisAgain}");

                return true;
            }
            /// <summary>
            /// InputBoxResult equality-comparison operator.
            /// </summary>
            /// <param name="left"></param>
            /// <param name="right"></param>
            /// <returns>
            /// <para>
            ///   <see langword="true"/> when all members (<see cref="ReturnCode"/>, <see cref="Text"/> and <see cref="DoNotShowThisAgain"/>) of the <see langword="left"/> argument have the same value as all corresponding members of the <see langword="right"/> argument; otherwise; <see langword="false"/>.
            /// </para>
            /// </returns>
            public static bool operator ==(InputBoxResult left, InputBoxResult right) => left.Equals(right);
            /// <summary>
            /// InputBoxResult inequality-comparison operator.
            /// </summary>
            /// <param name="left"></param>
            /// <param name="right"></param>
            /// <returns>
            /// <para>
            ///   <see langword="true"/> if any members (<see cref="ReturnCode"/>, <see cref="Text"/> or <see cref="DoNotShowThisAgain"/>) of the <see langword="left"/> argument have a different value than the corresponding members of the <see langword="right"/> argument; otherwise; <see langword="false"/>.
            /// </para>
            /// </returns>
            public static bool operator !=(InputBoxResult left, InputBoxResult right) => left == right == false;
            /// <summary>
            /// Indicates whether the current InputBoxResult is equal to another InputBoxResult.
            /// </summary>
            /// <param name="obj"></param>
            /// <returns>
            /// <para>
            ///   <see langword="true"/> when all members (<see cref="ReturnCode"/>, <see cref="Text"/> and <see cref="DoNotShowThisAgain"/>) of this InputBoxResult have the same value as all corresponding members of the <see langword="obj"/> argument; otherwise; <see langword="false"/>.
            /// </para>
            /// </returns>
            public readonly override bool Equals(object? obj) => obj is InputBoxResult pibr && this.Equals(pibr);
            /// <summary>
            /// Indicates whether the current InputBoxResult is equal to another InputBoxResult.
            /// </summary>
            /// <param name="other"></param>
            /// <returns>
            /// <para>
            ///   <see langword="true"/> when all members (<see cref="ReturnCode"/>, <see cref="Text"/> and <see cref="DoNotShowThisAgain"/>) of this InputBoxResult have the same value as all corresponding members of the <see langword="other"/> argument; otherwise; <see langword="false"/>.
            /// </para>
            /// </returns>
            public readonly bool Equals(InputBoxResult other) =>
                EqualityComparer<DialogResult>.Default.Equals(ReturnCode, other.ReturnCode)
                && EqualityComparer<string>.Default.Equals(Text, other.Text)
                && EqualityComparer<bool>.Default.Equals(DoNotShowThisAgain, other.DoNotShowThisAgain);
            /// <summary>
            /// Returns the hash code of the current InputBox.
            /// </summary>
            /// <returns>A 32-bit signed integer representing the instance's members' hashcode (<see cref="ReturnCode"/>, <see cref="Text"/> and <see cref="DoNotShowThisAgain"/>).</returns>
            public readonly override int GetHashCode() => (EqualityComparer<DialogResult>.Default.GetHashCode(ReturnCode) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(DoNotShowThisAgain);
            /// <summary>
            /// Deconstructs the current InputBoxResult into the members' values.
            /// </summary>
            /// <param name="ReturnCode"></param>
            /// <param name="Text"></param>
            public readonly void Deconstruct(out DialogResult ReturnCode, out string Text, out bool DoNotShowThisAgain)
            {
                ReturnCode = this.ReturnCode;
                Text = this.Text;
                DoNotShowThisAgain = this.DoNotShowThisAgain;
            }
        }

        /// <summary>
        /// Static fields are shared by every instance. Each Show or ShowDialog call overwrites
        /// them.
        /// </summary>
        private static PasswordValidDelegate? checkPkw;
        private static DialogResponse? responseHandler;

        private InputBoxResult ibResult;

        private System.ComponentModel.IContainer? components;
        private Label LabelPrompt;
        private Button ButtonOk;
        private Button ButtonCancel;
        private TextBox TextBoxInput;
        private CheckBox DoNotShowAgainCheckBox;
        [Obsolete("Use Velbebex.Windows.Controls.PasswordInputDialog")]
        public PasswordInputBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        public void Cancel()
        {
            // Goes through the Cancel button handler, so the callback receives a Cancel result and
            // the form is disposed.
            ButtonCancel_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the dialog window and sets its owner.
        /// </summary>
        /// <param name="owner">The owner of the dialog window</param>
        /// <param name="prompt">The prompt displayed to the user.</param>
        /// <param name="title">The window title.</param>
        /// <param name="showDoNotShowAgainPrompt">A value indicating whether the user should be prompted to not show the dialog again. The user's response appears in the DoNotShowThisAgain property of the InputBoxResult.</param>
        public InputBoxResult ShowDialog(IWin32Window owner, string prompt, string title, bool showDoNotShowAgainPrompt)
        {
            // Callbacks left over from an earlier modeless Show are cleared. The modal result is
            // returned instead of being passed to a callback.
            checkPkw = null;
            responseHandler = null;

            DoNotShowAgainCheckBox.Visible = showDoNotShowAgainPrompt;

            Initialize(title, prompt);

            // Blocks until the form closes. By then ibResult has been set by OK, Cancel or
            // FormClosed.
            ShowDialog(owner);

            return ibResult;
        }

        /// <summary>
        /// Shows the dialog window modelessly and sets its owner.
        /// </summary>
        /// <param name="owner">The owner of the dialog window</param>
        /// <param name="prompt">The prompt displayed to the user.</param>
        /// <param name="title">The window title.</param>
        /// <param name="showDoNotShowAgainPrompt">A value indicating whether the user should be prompted to not show the dialog again. The user's response appears in the DoNotShowThisAgain property of the InputBoxResult.</param>
        /// <param name="checkPassword">A PasswordValidDelegate callback used to ensure the entered password matches the required input criteria. If the input doesn't meet the function's criteria the OK buttonc is disabled. This value may be null.</param>
        /// <param name="dialogResponseCallback">A callback event fired when the user responds to the dialog. This value may be null.</param>
        public void Show(IWin32Window owner, string prompt, string title, bool showDoNotShowAgainPrompt, PasswordValidDelegate? checkPassword, DialogResponse? dialogResponseCallback)
        {
            // Stored before Show, so the validity check is already in place when Load runs
            // ValidateInput.
            checkPkw = checkPassword;

            Show(owner);

            DoNotShowAgainCheckBox.Visible = showDoNotShowAgainPrompt;
            // Title, prompt and handler are applied after the window is already visible.
            responseHandler = dialogResponseCallback;

            Initialize(title, prompt);
        }

        private void TextBoxInput_KeyPress(object? sender, KeyPressEventArgs e)
        {
            // Enter in the text box acts as pressing OK.
            if (e.KeyChar == (char)13) //simulate enter click
            {
                ButtonOk.PerformClick();
            }
        }

        private void PasswordInputBox_Load(object? sender, EventArgs e)
        {
            ValidateInput();
        }

        private void Initialize(string title, string prompt)
        {
            Text = title;
            int nLines = 0;
            int i = 0;
            LabelPrompt.Text = prompt;
            TextBoxInput.Text = String.Empty;
            DoNotShowAgainCheckBox.Text = Rem.Dont_show_this_message_again;

            // Counts the line breaks in the prompt, stepping one character past each match.
            while (LabelPrompt.Text.IndexOf(Environment.NewLine, i) > -1)
            {
                i = LabelPrompt.Text.IndexOf(Environment.NewLine, i) + 1;
                nLines++;
            }

            // A prompt without line breaks still counts as one line, so the form always grows by
            // at least 15 pixels. For example, two line breaks add 30 pixels.
            if (nLines == 0) nLines = 1;

            var currentSize = Size;

            currentSize.Height = currentSize.Height + (15 * nLines);

            TextBoxInput.SelectionStart = 0;
            Size = currentSize;
            TextBoxInput.SelectionLength = TextBoxInput.Text.Length;
            ValidateInput();
            TextBoxInput.Focus();
        }

        private void ButtonOk_Click(object? sender, EventArgs e)
        {
            // The result is set before Dispose. FormClosed then sees ReturnCode OK and does not
            // report a second time.
            ibResult = new InputBoxResult(DialogResult.OK, TextBoxInput.Text, DoNotShowAgainCheckBox.Checked);
            if (responseHandler != null)
                responseHandler(ibResult);
            Dispose();
        }

        private void PasswordInputBox_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // Still None only when neither button handler ran, e.g. the window was closed from the
            // title bar. That case is reported once as Cancel with empty text.
            if (ibResult.ReturnCode == DialogResult.None)
            {
                ibResult = new InputBoxResult(DialogResult.Cancel, string.Empty, DoNotShowAgainCheckBox.Checked);
                if (responseHandler != null) responseHandler(ibResult);
            }
        }

        private void ButtonCancel_Click(object? sender, EventArgs e)
        {
            // The Cancel result never carries the typed text.
            ibResult = new InputBoxResult(DialogResult.Cancel, string.Empty, DoNotShowAgainCheckBox.Checked);
            if (responseHandler != null) responseHandler(ibResult);
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            LabelPrompt = new System.Windows.Forms.Label();
            ButtonOk = new System.Windows.Forms.Button();
            ButtonCancel = new System.Windows.Forms.Button();
            TextBoxInput = new System.Windows.Forms.TextBox();
            DoNotShowAgainCheckBox = new CheckBox();
            SuspendLayout();
            // 
            // LabelPrompt
            // 
            LabelPrompt.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            LabelPrompt.BackColor = System.Drawing.SystemColors.Control;
            LabelPrompt.Font = new System.Drawing.Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            LabelPrompt.Location = new System.Drawing.Point(21, 19);
            LabelPrompt.Name = "LabelPrompt";
            LabelPrompt.Size = new System.Drawing.Size(138, 110);
            LabelPrompt.TabIndex = 6;
            // 
            // ButtonOk
            // 
            ButtonOk.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            ButtonOk.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonOk.Location = new System.Drawing.Point(139, 21);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new System.Drawing.Size(114, 66);
            ButtonOk.TabIndex = 1;
            ButtonOk.Text = "&OK";
            ButtonOk.Click += new System.EventHandler(ButtonOk_Click);
            // 
            // ButtonCancel
            // 
            ButtonCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonCancel.Location = new System.Drawing.Point(139, 97);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(114, 66);
            ButtonCancel.TabIndex = 2;
            ButtonCancel.Text = "&Cancel";
            ButtonCancel.Click += new System.EventHandler(ButtonCancel_Click);
            // 
            // TextBoxInput
            // 
            TextBoxInput.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            TextBoxInput.Location = new System.Drawing.Point(21, 47);
            TextBoxInput.Name = "TextBoxInput";
            TextBoxInput.Size = new System.Drawing.Size(140, 23);
            TextBoxInput.TabIndex = 0;
            TextBoxInput.UseSystemPasswordChar = true;
            TextBoxInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(TextBoxInput_KeyPress);
            // 
            // DoNotShowAgainCheckBox
            // 
            DoNotShowAgainCheckBox.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            DoNotShowAgainCheckBox.Location = new System.Drawing.Point(139, 76);
            DoNotShowAgainCheckBox.Name = "DoNotShowAgain";
            DoNotShowAgainCheckBox.Size = new System.Drawing.Size(114, 66);
            DoNotShowAgainCheckBox.Text = "Don't show this message again.";
            DoNotShowAgainCheckBox.TabIndex = 2;
            DoNotShowAgainCheckBox.TextAlign = ContentAlignment.MiddleCenter;
            DoNotShowAgainCheckBox.UseVisualStyleBackColor = true;
            // 
            // PasswordInputBox
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(271, 180);
            Controls.Add(DoNotShowAgainCheckBox);
            Controls.Add(TextBoxInput);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            Controls.Add(LabelPrompt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordInputBox";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            TopMost = true;
            FormClosed += new System.Windows.Forms.FormClosedEventHandler(PasswordInputBox_FormClosed);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }

}
