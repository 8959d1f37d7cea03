using Velbebex.Windows.Forms;
using Xunit;

namespace Velbebex.Windows.Tests;

public class ControlExtensionsTests
{
    [Fact]
    public void ExecuteOnUiThreadRunsAtOnceOnTheUiThread()
    {
        using var control = new Control();
        var ran = false;

        // On the creating thread the action runs before the call returns.
        var result = control.ExecuteOnUiThread(() => ran = true);

        Assert.Equal(ExecuteOnUiThreadResult.SynchronousInvokePerformed, result);
        Assert.True(ran);
    }

    [Fact]
    public void ExecuteOnUiThreadFromAnotherThreadPostsToTheUiThread()
    {
        using var form = new Form();
        // Show creates the handle, which posting to the form needs.
        form.Show();
        var uiThread = Environment.CurrentManagedThreadId;
        int? ranOn = null;

        // The call is made from a pool thread. The posted action runs only while DoEvents pumps,
        // for up to 100 × 10 ms.
        var result = Task.Run(() => form.ExecuteOnUiThread(() => ranOn = Environment.CurrentManagedThreadId)).Result;
        for (var i = 0; i < 100 && ranOn is null; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }

        Assert.Equal(ExecuteOnUiThreadResult.AsynchronousInvokeRequested, result);
        Assert.Equal(uiThread, ranOn);
    }
}
