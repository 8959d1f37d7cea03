/*
 * Builds a modal message box in a two-column table laid out in three rows. The first row holds the
 * image and the text, the second an optional check box, and the third the buttons. Each button
 * closes the dialog with its own DialogResult, and Checked reads the check box afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velbebex.Common.Controls.Skinned
{
    /// <summary>
    /// A message box that can also show a check box (for "Do not show this message again").
    /// </summary>
    public class MessageBox : Form
    {
        private readonly CheckBox checkBox;

        public MessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, string checkBoxText, bool checkBoxChecked, Image customImage)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 3 };
            // A custom image takes the place of the icon's image; the picture is left out when
            // both are missing.
            Image image = customImage ?? IconImage(icon);
            if (image != null)
            {
                layout.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
            }
            layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(400, 0) }, 1, 0);

            // The check box is always added to the layout but is hidden when it has no text, so
            // Checked then returns the value passed in.
            checkBox = new CheckBox { Text = checkBoxText, Checked = checkBoxChecked, AutoSize = true, Visible = !string.IsNullOrEmpty(checkBoxText) };
            layout.Controls.Add(checkBox, 1, 1);

            var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            DialogResult[] results = Results(buttons);
            // The panel flows right to left, so adding the buttons last to first puts the first
            // result at the left.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                // The button's caption is the result's enum name, such as "OK" or "Cancel".
                var button = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                buttonPanel.Controls.Add(button);
                // Default button values are 0, 256 and 512, so shifting by 8 gives a button index:
                // Button2 (256) gives 1.
                if (i == (int)defaultButton >> 8)
                {
                    AcceptButton = button;
                }
            }
            layout.Controls.Add(buttonPanel, 1, 2);
            Controls.Add(layout);
        }

        /// <summary>Whether the check box is checked.</summary>
        public bool Checked => checkBox.Checked;

        /// <summary>
        /// Any value not listed, including OK, gives a single OK button.
        /// </summary>
        private static DialogResult[] Results(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// Hand and Stop share Error's value, Asterisk shares Information's and Exclamation shares
        /// Warning's, so those match too; None gives null.
        /// </summary>
        private static Image IconImage(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Warning: return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Information: return SystemIcons.Information.ToBitmap();
                default: return null;
            }
        }
    }
}
