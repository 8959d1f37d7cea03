using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common.Controls;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: the progress window that a test closes and disposes from its own Cancel (as Cylinder Compression and
    // Cylinder Balance do) ends its ShowDialog (run under Xvfb).
    public class IndicatorFormTests
    {
        [Fact]
        public void DisposedFromItsCancelItsShowDialogReturns()
        {
            var shown = new Thread(() =>
            {
                // With CloseOnCancel false, the window closes only through the handler below, as
                // the calling tests do.
                var form = new IndicatorForm { CloseOnCancel = false };
                form.Cancel += (sender, e) => { form.Close(); form.Dispose(); Application.DoEvents(); };
                // BeginInvoke queues the click until after Shown, so it runs inside ShowDialog's
                // modal loop.
                form.Shown += (sender, e) => form.BeginInvoke(new Action(form.Controls.OfType<Button>().Single().PerformClick));
                form.ShowDialog();
            }) { IsBackground = true };
            shown.SetApartmentState(ApartmentState.STA);
            shown.Start();

            Assert.True(shown.Join(TimeSpan.FromSeconds(10)), "the modal loop of the disposed window still runs");
        }

        [Fact]
        public void PasswordBoxClosedFromItsTitleBarAnswersCancel()
        {
            PasswordInputBox.InputBoxResult result = default;
            var shown = new Thread(() =>
            {
#pragma warning disable CS0618 // the Propshaft test's category password still opens this box
                using var box = new PasswordInputBox();
#pragma warning restore CS0618
                // Closing without pressing any button is what the title bar does.
                box.Shown += (sender, e) => box.BeginInvoke(new Action(box.Close));
                result = box.ShowDialog(null, "Please enter the password", "Password Required", false);
            }) { IsBackground = true };
            shown.SetApartmentState(ApartmentState.STA);
            shown.Start();

            Assert.True(shown.Join(TimeSpan.FromSeconds(10)), "the password box did not close");
            Assert.Equal(DialogResult.Cancel, result.ReturnCode);
            // Even a cancelled box answers with a non-null text.
            Assert.NotNull(result.Text);
        }
    }
}
