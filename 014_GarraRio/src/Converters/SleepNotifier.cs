namespace Converters;
///<summary>Raises <see cref="Wake"/> when the system resumes from suspension.
///<para/>References to the underlying system provider are handled privately.</summary>
sealed class SleepNotifier:Velbebex.Interfaces.ISleepNotifier,System.IDisposable {
    public event System.Action<bool>? Wake;

    public SleepNotifier(){
        // SystemEvents is static, so this handler keeps the instance alive until Dispose removes
        // it.
        Microsoft.Win32.SystemEvents.PowerModeChanged+=PowerModeChanged;
    }

    void PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e){
        if(e.Mode==Microsoft.Win32.PowerModes.Resume){
            // Local copy so an unsubscribe between the null check and the call cannot cause a null
            // call.
            var action=Wake;
            if(action!=null) action(true);
        }
    }

    public void Dispose()=>
        Microsoft.Win32.SystemEvents.PowerModeChanged-=PowerModeChanged;
}
