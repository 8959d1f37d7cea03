/*
 * Declares what a test view must offer: step and cycle positions and counts, running and capture
 * notifications, message handling, realtime readouts and signal plots. As an IWin32Window, it can
 * own dialogs.
 */
using System.Windows.Forms;

internal interface ITestView : IWin32Window
{
    int StepIndex { get; }

    int StepCount { get; }

    int CycleIndex { get; }

    int CycleCount { get; }

    void RunningChanged(bool running, bool paused);

    void ClearResult();

    void CaptureComplete();

    void OnMessage(object sender, MelnoZa.Common.MessageEventArgs e);

    void SetRealtimeValues(string primaryValue, string secondaryValue);

    void UpdateSignalView(BrivaVik.Signals.Signal1 firstSignal, BrivaVik.Signals.Signal1 secondSignal, BrivaVik.Signals.Signal1[] extraSignals);

    void ClearSignalView();
}
