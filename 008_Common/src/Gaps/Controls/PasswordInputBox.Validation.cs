using System;

namespace MelnoZa.Common.Controls
{
    public partial class PasswordInputBox
    {
        /// <summary>OK is enabled only while the password validator (if one was given) accepts the text typed.</summary>
        private void ValidateInput()
        {
            TextBoxInput.TextChanged -= TextBoxInput_TextChanged;
            TextBoxInput.TextChanged += TextBoxInput_TextChanged;
            ButtonOk.Enabled = checkPkw == null || checkPkw(TextBoxInput.Text);
        }

        private void TextBoxInput_TextChanged(object? sender, EventArgs e)
        {
            ButtonOk.Enabled = checkPkw == null || checkPkw(TextBoxInput.Text);
        }
    }
}
