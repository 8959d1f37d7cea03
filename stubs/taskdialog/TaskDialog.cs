// Stands in for the TaskDialog classes of Windows Forms on .NET 5 and later (System.Windows.Forms.TaskDialog,
// TaskDialogPage, TaskDialogButton, TaskDialogIcon), which .NET Framework 4.8 lacks. Only the members that
// MelnoZa.Common's ProbeChangeDuringCaptureHandling calls; the dialog is a plain modal form. Compiled into
// MelnoZa.Common.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public sealed class TaskDialogButton
    {
        private TaskDialogButton(string text, DialogResult result)
        {
            Text = text;
            Result = result;
        }

        public static TaskDialogButton Abort { get; } = new TaskDialogButton("Abort", DialogResult.Abort);

        public string Text { get; }

        internal DialogResult Result { get; }
    }

    public sealed class TaskDialogIcon
    {
        private TaskDialogIcon(Icon icon)
        {
            Icon = icon;
        }

        public static TaskDialogIcon Warning { get; } = new TaskDialogIcon(SystemIcons.Warning);

        internal Icon Icon { get; }
    }

    public sealed class TaskDialogPage
    {
        public string Text { get; set; }
        public string Heading { get; set; }
        public string Caption { get; set; }
        public TaskDialogIcon Icon { get; set; }
        public Collection<TaskDialogButton> Buttons { get; } = new Collection<TaskDialogButton>();

        /// <summary>The dialog that shows the page, while it is shown.</summary>
        public TaskDialog BoundDialog { get; internal set; }
    }

    public sealed class TaskDialog
    {
        private Form form;

        /// <summary>Shows <paramref name="page"/> modally and returns the button that closed it (null when closed otherwise).</summary>
        public static TaskDialogButton ShowDialog(IWin32Window owner, TaskDialogPage page)
        {
            var dialog = new TaskDialog();
            TaskDialogButton pressed = null;
            using (var form = new Form { Text = page.Caption, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(12) })
            {
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
                if (page.Icon != null)
                {
                    layout.Controls.Add(new PictureBox { Image = page.Icon.Icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
                }
                layout.Controls.Add(new Label { Text = page.Heading, AutoSize = true, Font = new Font(form.Font, System.Drawing.FontStyle.Bold) });
                layout.Controls.Add(new Label { Text = page.Text, AutoSize = true, MaximumSize = new System.Drawing.Size(420, 0) });
                foreach (TaskDialogButton button in page.Buttons)
                {
                    var control = new Button { Text = button.Text, DialogResult = button.Result };
                    control.Click += (sender, e) => pressed = button;
                    layout.Controls.Add(control);
                }
                form.Controls.Add(layout);
                dialog.form = form;
                page.BoundDialog = dialog;
                try
                {
                    form.ShowDialog(owner);
                }
                finally
                {
                    page.BoundDialog = null;
                }
            }
            return pressed;
        }

        /// <summary>Closes the dialog as if by its close box.</summary>
        public void Close()
        {
            form?.Close();
        }
    }
}
