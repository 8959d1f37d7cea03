/*
 * Turns loading off on request and back on after the UI has been idle for a while. A 200 ms timer
 * at ApplicationIdle priority counts idle ticks and re-enables loading after 13 of them, which
 * takes at least about 2.6 s.
 */
namespace Converters;

sealed class LoadingGate:Velbebex.GarraRio.RapidLoadingAnticrashHackBase {
    readonly object lockObject = new();
    readonly System.Windows.Threading.DispatcherTimer timer;
    int loadCounter;
    bool loadingEnabled;

    public LoadingGate() {
        loadingEnabled = true;
        timer = new(System.TimeSpan.FromSeconds(1.0 / 5), System.Windows.Threading.DispatcherPriority.ApplicationIdle, ChangeValue, System.Windows.Application.Current.Dispatcher);
        timer.IsEnabled = false;
    }

    public override bool LoadingEnabled => loadingEnabled;

    public override void DisallowLoadingUntilNextIdlePeriod() {
        lock(lockObject) {
            // Every call resets the count, so repeated requests keep loading disabled until 13
            // ticks follow the last request.
            loadCounter = 0;
            if(LoadingEnabled) {
                loadingEnabled = false;
                timer.IsEnabled = true;
            }
        }
    }

    void ChangeValue(object? sender, System.EventArgs e) {
        lock(lockObject) {
            if(!LoadingEnabled) {
                if(++loadCounter >= 13) DisableTimerAndEnableLoading();
            }
        }
    }

    void DisableTimerAndEnableLoading() {
        timer.IsEnabled = false;
        loadingEnabled = true;
        loadCounter = 0;
    }
}
