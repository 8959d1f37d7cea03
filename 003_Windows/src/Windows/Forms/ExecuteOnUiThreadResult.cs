namespace Velbebex.Windows.Forms;

/// <summary>How <see cref="ControlExtensions.ExecuteOnUiThread" /> dealt with the action.</summary>
public enum ExecuteOnUiThreadResult {
    /// <summary>The action was posted to the control's UI thread with BeginInvoke.</summary>
    AsynchronousInvokeRequested,
    /// <summary>Invoking was required but the control had no handle, so the action was not run.</summary>
    BypassedTriedAgainNow,
    /// <summary>The action ran at once on the calling thread.</summary>
    SynchronousInvokePerformed
}
