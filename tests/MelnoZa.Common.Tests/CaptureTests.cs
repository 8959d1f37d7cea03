/*
 * Runs a scope capture end to end and round-trips the capture's loop buffers. The first test opens
 * a PS4000A asynchronously, sets channel 0 and streaming mode, and lets a CaptureController pull
 * from it on its own thread until its history callback fires; shutdown then goes controller,
 * thread, scope. The second saves TimeSignalLoops through a BinaryWriter and reads them back from
 * the same MemoryStream.
 */
using System.IO;
using System.Threading;
using BrivaVik.Signals;
using MelnoZa.Common.Capture;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: the capture controller captures from the scope (the scope stand-in's simulated unit); its time signal loops
    // come back from a save.
    public class CaptureTests
    {
        [Fact]
        public void StreamingCaptureFillsTheSignalHistory()
        {
            using var scope = new PS4000A();
            var opening = scope.BeginOpen();
            // Opening is asynchronous: the spin wait bounds it at 10 s so a stuck open fails with
            // a message, and EndOpen completes it before State is read.
            Assert.True(SpinWait.SpinUntil(() => opening.IsCompleted, 10000), "the scope did not open");
            scope.EndOpen(opening);
            Assert.Equal(DeviceStates.Idle, scope.State);

            scope.Channel[0].Enabled = true;
            scope.CaptureMode = CaptureMode.Streaming;
            scope.TimeBase.Set(10000, 1000);

            using var controller = new CaptureController(0.1) { Converter = scope, UpdateInterval = 10 };
            controller.CurrentCaptureMode = CaptureController.CaptureMode.Streaming;
            Signal[] captured = null;
            using var done = new ManualResetEvent(false);
            // The callback runs off the test thread; setting done only after assigning captured
            // lets the read after WaitOne see the array.
            controller.SetStreamingSignalHistoryUpdateCallBack(signals => { captured = signals; done.Set(); });
            using var stopped = new AutoResetEvent(false);
            controller.WaitHandle = stopped;
            var thread = new CaptureControllerStart(controller);
            thread.Start();
            controller.Start();

            bool filled = done.WaitOne(15000);
            // The stop order matters: Stop ends capturing, EndThread lets the thread finish so
            // Join returns, and the scope itself is stopped last.
            controller.Stop();
            // a watcher of the capture thread (a wizard step moving on) is told once it has stopped
            Assert.True(stopped.WaitOne(5000), "the capture thread's stop was not signalled");
            controller.EndThread();
            thread.Join();
            scope.StopCapture();

            Assert.True(filled, "no history was captured");
            Assert.True(captured[0].RangeX.Length >= 0.08);
            Assert.True(controller.IsTimeSignalLoopActive());
        }

        [Fact]
        public void TimeSignalLoopsComeBackFromASaveWithAChannelThatGotNoData()
        {
            var loops = new TimeSignalLoops(2, 0.01, 0.01);
            loops.Append(1, new SignalS(new short[] { 1, 2, 3, 4 }, 0.001, 1));
            using var stream = new MemoryStream();
            loops.Save(new BinaryWriter(stream));
            stream.Position = 0;

            var loaded = TimeSignalLoops.Load(new BinaryReader(stream));

            Assert.Equal(2, loaded.ActiveChannels);
            Assert.Null(loaded.History(0));
            Assert.Equal(new short[] { 1, 2, 3, 4 }, loaded.History(1).Data);
        }
    }
}
