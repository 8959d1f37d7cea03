using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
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
                var form = new IndicatorForm { CloseOnCancel = false };
                form.Cancel += (sender, e) => { form.Close(); form.Dispose(); Application.DoEvents(); };
                form.Shown += (sender, e) => form.BeginInvoke(new Action(form.Controls.OfType<Button>().Single().PerformClick));
                form.ShowDialog();
            }) { IsBackground = true };
            shown.SetApartmentState(ApartmentState.STA);
            shown.Start();

            Assert.True(shown.Join(TimeSpan.FromSeconds(10)), "the modal loop of the disposed window still runs");
        }
    }
}
