using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelnoZa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The host program as its user starts it (<c>HellCatMain.Main</c> as the entry assembly, on its own thread,
    /// with a user data folder of its own): it finds the plug-in in its features list and shows it from its start
    /// page. The tests work the windows through <see cref="Ui"/>.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// Static, so every Host in the test run shares one folder, made unique by the GUID.
        /// </summary>
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "nvh-tests-" + Guid.NewGuid().ToString("N"));

        public Host()
        {
            Directory.CreateDirectory(DataHome);
            // Set before the host's thread starts, so the host finds its user data under DataHome.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // the user has asked not to be prompted for a licence key again (the prompt is WPF, which Mono lacks);
            // the scope stays unlicensed for NVH
            MelnoZa.Common.Preferences.Instance[MelnoZa.Common.Constants.DoNotShowNvhKeyRequestDialogWhenScopeIsNotLicensed] = bool.TrueString;
            // ExecuteAssemblyByName runs the host's Main on this thread, with it as the entry
            // assembly. A background thread does not keep the test process alive.
            Thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssemblyByName("MelnoZa")) { IsBackground = true };
            // Windows Forms needs an STA thread, and the apartment must be set before Start.
            Thread.SetApartmentState(ApartmentState.STA);
            Thread.Start();
            WaitUntil(() => HellCatMain.MainForm is { IsHandleCreated: true, Visible: true });
            Form = HellCatMain.MainForm;
        }

        public MainForm Form { get; }

        public Thread Thread { get; }

        public void Ui(Action action) => Ui<object>(() => { action(); return null; });

        /// <summary>Runs <paramref name="func"/> on the window's thread (once its handle is made again, should a dialog have it remade).</summary>
        public T Ui<T>(Func<T> func)
        {
            // Form.Invoke throws without a window handle, so this waits for the handle to be made
            // again.
            WaitUntil(() => Form.IsHandleCreated);
            return (T)Form.Invoke(func);
        }

        /// <summary>The plug-in's interface manager (its signal history, selection and playback).</summary>
        public static InterfaceManager Manager(VibrationAnalyser plugIn) =>
            (InterfaceManager)typeof(VibrationAnalyser).GetField("interfaceManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);

        /// <summary>The plug-in the host shows, once it is the NVH plug-in.</summary>
        public VibrationAnalyser PlugIn => Ui(() => typeof(MainForm).GetField("plugIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form) as VibrationAnalyser);

        /// <summary>
        /// Opens the NVH plug-in with its button on the host's start page (once), handing each dialog its
        /// activation shows (the setup wizard) to <paramref name="dialog"/>, or closing it.
        /// </summary>
        public VibrationAnalyser OpenPlugIn(Action<Form> dialog = null)
        {
            // The plug-in is opened only once. Later calls return the same instance, which all
            // tests share.
            if (PlugIn is { } open)
            {
                return open;
            }

            // BeginInvoke is used because the click shows its dialogs modally. The loop below
            // closes them from this thread.
            var clicked = Form.BeginInvoke(new Action(() => Form.Controls.Find("LayoutPanel", true)[0].Controls.OfType<Button>()
                .Single(b => b.Text == PlugInLoader.PluginDescriptors.OfType<VibrationAnalyserDescriptor>().Single().Title).PerformClick()));
            WaitUntil(() =>
            {
                Ui(() =>
                {
                    // Copied to an array first, so that closing a form does not change OpenForms
                    // while it is enumerated.
                    foreach (var shown in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToArray())
                    {
                        (dialog ?? CloseAfterSetupWizardStep)(shown);
                    }
                });
                return clicked.IsCompleted;
            });
            // EndInvoke rethrows any exception from the click.
            Form.EndInvoke(clicked);
            // the scope stand-in opens on its own thread: once the plug-in has it, its licence check (which starts a new,
            // empty capture on an unlicensed scope) is behind the test
            var capture = typeof(VibrationAnalyser).GetField("captureController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlugIn);
            WaitUntil(() => MelnoZa.ScopeDeviceManager.Device is { } device && Ui(() => capture.GetType().GetProperty("ScopeDevice").GetValue(capture)) == device);
            return PlugIn;
        }

        /// <summary>The steps the set-up wizard showed as the plug-in opened: its first, and the one its "new test" button led to.</summary>
        public List<string> SetupWizardSteps { get; } = new List<string>();

        /// <summary>The texts of the labels on the step the set-up wizard's "new test" button led to.</summary>
        public List<string> SetupWizardTexts { get; } = new List<string>();

        /// <summary>Whether the set-up wizard's welcome step offered to skip to the recording (it does once it has the scope).</summary>
        public bool SetupWizardSkipEnabled { get; private set; }

        private void CloseAfterSetupWizardStep(Form shown)
        {
            // Only the first wizard has its steps recorded. Every other dialog is just closed.
            if (shown is TSWizards.BaseWizard wizard && SetupWizardSteps.Count == 0)
            {
                TSWizards.BaseStep Step() => All(wizard).OfType<TSWizards.BaseStep>().First(s => s.Wizard != null && s.Visible);
                SetupWizardSteps.Add(Step().Name);
                SetupWizardSkipEnabled = Step().Controls.Find("button3", true)[0].Enabled;
                ((Button)Step().Controls.Find("button1", true)[0]).PerformClick(); // "new test"
                SetupWizardSteps.Add(Step().Name);
                SetupWizardTexts.AddRange(All(Step()).OfType<Label>().Select(l => l.Text));
            }

            shown.Close();
        }

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static void WaitUntil(Func<bool> condition, int seconds = 30) => WaitFor(() => condition() ? (object)true : null, seconds);

        /// <summary>
        /// Polls every 50 ms. Null means "not yet". A TimeoutException is thrown after `seconds`.
        /// </summary>
        public static T WaitFor<T>(Func<T> value, int seconds = 30)
            where T : class
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                var result = value();
                if (result != null)
                {
                    return result;
                }

                Thread.Sleep(50);
            }

            throw new TimeoutException("Waited in vain.");
        }

        public void Dispose()
        {
            // The form is closed on its own thread. The join is bounded, and the thread is a
            // background one, so a hung host cannot block the test run's end.
            if (HellCatMain.MainForm != null && Thread.IsAlive)
            {
                Form.BeginInvoke(new Action(Form.Close));
                Thread.Join(TimeSpan.FromSeconds(20));
            }
        }
    }

    /// <summary>
    /// A single Host, and so a single host program and plug-in, is shared by every test in the
    /// "host" collection. With parallelization off, those tests run one at a time.
    /// </summary>
    [CollectionDefinition("host")]
    public sealed class HostCollection : ICollectionFixture<Host>
    {
    }
}
