using System;
using System.Windows.Forms;

namespace PropshaftBalancing.Controls;

/// <summary>A message with an OK button that the balancing view shows over itself.</summary>
internal sealed class MessageBoxDialog : IDisposable
{
    private readonly string text;
    private readonly string caption;

    public MessageBoxDialog(string text, string caption)
    {
        this.text = text;
        this.caption = caption;
    }

    /// <summary>Shows the message over <paramref name="owner"/> until the user closes it.</summary>
    public void Show(IWin32Window owner) => MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

    public void Dispose()
    {
    }
}
