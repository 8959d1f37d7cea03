using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Numerics;
using System.Threading;
using BrivaVik.Signals;
using MelnoZa.Common.Capture;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Controls;
using Velbebex;
using Velbebex.Devices;
using Velbebex.Interfaces.Performance;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;

namespace PropshaftBalancing.Tests
{
    /// <summary>Registers the managed IPP classes of 004 the way the host's Bootstrap does.</summary>
    internal static class Ipp
    {
        /// <summary>
        /// A static constructor runs once per AppDomain, however many test classes call Register.
        /// The registrations then stay in SimpleIoC for the rest of the run.
        /// </summary>
        static Ipp()
        {
            SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
            SimpleIoC.RegisterSingleton<IMathsArray, MathsArrayIPP>();
            SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
            SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
            SimpleIoC.RegisterSingleton<IWindowingFunctions, IntelIppWindowingFunctions>();
            SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
            SimpleIoC.RegisterSingleton<IFilters, IppFilters>();
            SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();
            SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
        }

        /// <summary>
        /// This is empty on purpose: calling it is what runs the static constructor.
        /// </summary>
        public static void Register()
        {
        }
    }

    /// <summary>
    /// A propshaft on the scope: the strobe gives a pulse once a turn (its middle at angle 0), the vibration
    /// sensors a sine once a turn whose peak lags the imbalance of their plane by the sensor's lag.
    /// </summary>
    internal sealed class Shaft
    {
        /// <summary>
        /// At 1500 rpm, a turn is 62500 × 60 / 1500 = 2500 samples.
        /// </summary>
        public const double SampleRate = 62500;

        public double Rpm { get; set; } = 1500;

        /// <summary>Volts per gram of imbalance.</summary>
        public double Gain { get; set; } = 0.01;

        /// <summary>Lag (radians) of the vibration's peak behind the imbalance.</summary>
        public double Lag { get; set; } = 0.5;

        public static Complex Weight(double grams, double degrees) => Complex.FromPolarCoordinates(grams, degrees * Math.PI / 180);

        public SignalF Strobe(int samples)
        {
            var data = new float[samples];
            // This is turns per sample: 1500 / 60 / 62500 = 0.0004.
            var turns = Rpm / 60 / SampleRate;
            for (var i = 0; i < samples; i++)
            {
                var fraction = i * turns % 1.0;
                // The strobe is 5 V within ±0.025 turn of angle 0. That is a pulse of 5% of a
                // turn, 125 samples at 1500 rpm, centred on each turn's start.
                data[i] = fraction < 0.025 || fraction > 0.975 ? 5f : 0f;
            }

            return Signal(data);
        }

        public SignalF Vibration(Complex imbalance, int samples)
        {
            var data = new float[samples];
            // This is radians per sample: 2π × 0.0004 ≈ 0.0025.
            var omega = 2 * Math.PI * Rpm / 60 / SampleRate;
            for (var i = 0; i < samples; i++)
            {
                // The peak is where omega·i = phase + Lag. With the default Gain, 6 g gives 0.06
                // V.
                data[i] = (float)(Gain * imbalance.Magnitude * Math.Cos(omega * i - imbalance.Phase - Lag));
            }

            return Signal(data);
        }

        /// <summary>
        /// ScaleX is seconds per sample: 1 / 62500 = 16 µs.
        /// </summary>
        private static SignalF Signal(float[] data) => new SignalF(data) { ScaleX = 1 / SampleRate };
    }

    /// <summary>The device controller of a test: hands the analyser the captures the test makes, one at a time.</summary>
    internal sealed class CaptureFeed : BaseDeviceController
    {
        /// <summary>
        /// This is set when the analyser reports a new Amplitude, that is, once a capture has been
        /// analysed.
        /// </summary>
        private readonly AutoResetEvent analysed = new(false);

        /// <summary>Becomes the controller of <paramref name="analyser"/>.</summary>
        public CaptureFeed(IBalanceAnalyser analyser)
        {
            analyser.PropertyChanged += (_, e) =>
            {
                // Only Amplitude changes count. Any other property change leaves the feed waiting.
                if (e.PropertyName == nameof(BaseBalanceAnalyser.Amplitude))
                {
                    analysed.Set();
                }
            };
            analyser.Controller = this;
        }

        public override IConverter Converter { get; set; }

        public override void StartController()
        {
        }

        public override void StopController()
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>Hands over captures until <paramref name="done"/> holds (or fails after a while).</summary>
        public void FeedUntil(Func<SignalF> vibration, Func<SignalF> vibration2, Func<SignalF> strobe, Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // "done" is checked before each capture, so a step that has already finished gets
            // none.
            while (!done())
            {
                // The limit is 2 minutes per step in all, however many captures it takes.
                if (watch.Elapsed > TimeSpan.FromMinutes(2))
                {
                    throw new TimeoutException("The step did not finish.");
                }

                OnNewData(vibration(), vibration2(), strobe());
                // Captures go one at a time. After 30 s without an analysis, the next capture goes
                // anyway, and the 2-minute limit ends the loop.
                analysed.WaitOne(TimeSpan.FromSeconds(30));
            }
        }
    }

    /// <summary>The balancing view as the analysers see it: collects the text and answers questions with yes.</summary>
    internal sealed class TextView : IBalanceUIControl
    {
        /// <summary>
        /// Writes lock the list itself.
        /// </summary>
        public List<string> Lines { get; } = new();

        public IntPtr Handle => IntPtr.Zero;

        public void AddText(string input)
        {
            lock (Lines)
                Lines.Add(input);
        }

        public void ClearText()
        {
            lock (Lines)
                Lines.Clear();
        }

        /// <summary>
        /// Message boxes become lines, so tests can assert on their text.
        /// </summary>
        public void ShowMessageBox(string text, string caption) => AddText(text);

        /// <summary>
        /// Every yes/no question is answered yes, so no step waits on a user.
        /// </summary>
        public bool ShowMessageBoxYesNo(string text, string caption) => true;
    }
}

namespace PropshaftBalancing.Tests
{
    /// <summary>
    /// The features the host reads from its own assembly (which a test run has not): none set, so every feature
    /// takes its default; nothing in them grants a licence.
    /// </summary>
    internal static class HostFeatures
    {
        /// <summary>
        /// Once per AppDomain, the private static _instance of the lookup is swapped for one built
        /// from an empty ApplicationFeatures document.
        /// </summary>
        static HostFeatures()
        {
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ApplicationFeatures></ApplicationFeatures>";
            var features = new MelnoZa.Common.Security.FeaturesLookup(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), null);
            // _instance holds a Lazy, so the replacement is a Lazy over the ready lookup.
            typeof(MelnoZa.Common.Security.FeaturesLookup).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, new Lazy<MelnoZa.Common.Security.FeaturesLookup>(() => features));
        }

        /// <summary>
        /// This is empty on purpose: calling it runs the static constructor.
        /// </summary>
        public static void Install()
        {
        }

        /// <summary>Runs <paramref name="action"/> with the host's own features file in place of the empty one.</summary>
        public static void WithTheHostsOwn(Action action)
        {
            var field = typeof(MelnoZa.Common.Security.FeaturesLookup).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // This keeps whatever lookup is in place, to put back afterwards.
            var empty = field.GetValue(null);
            // This is the embedded resource VelbebexFeatures.xml of this test assembly.
            var features = new MelnoZa.Common.Security.FeaturesLookup(typeof(HostFeatures).Assembly.GetManifestResourceStream("VelbebexFeatures.xml"), null);
            field.SetValue(null, new Lazy<MelnoZa.Common.Security.FeaturesLookup>(() => features));
            try
            {
                action();
            }
            finally
            {
                // This is restored even when the action throws, so later tests keep the empty
                // features.
                field.SetValue(null, empty);
            }
        }
    }
}

namespace PropshaftBalancing.Tests
{
    /// <summary>
    /// The host's shared options as a fresh installation has them (the host registers its own): only the paper
    /// the last report was printed on, none yet.
    /// </summary>
    internal sealed class NoOptions : MelnoZa.Common.Interfaces.ICommonOptions
    {
        /// <summary>
        /// There is no page type yet, as on a fresh installation.
        /// </summary>
        private readonly MelnoZa.Common.Options.Option pageType = new MelnoZa.Common.Options.StringOption("PageType", string.Empty);

        /// <summary>
        /// This is a factory registration, made once, when Register is first called.
        /// </summary>
        static NoOptions() => Velbebex.SimpleIoC.RegisterSingleton<MelnoZa.Common.Interfaces.ICommonOptions>((type, args) => new NoOptions());

        public static void Register()
        {
        }

        public bool Valid { get; set; }
        public int Count => 0;
        public System.Collections.Generic.IEnumerable<string> Keys => [];
        public MelnoZa.Common.MeasurementSystems MeasurementSystemValue => default;
        /// <summary>
        /// PageType is the only key with an option; any other key gives null. Every value lookup
        /// gives its default, and every Try gives false.
        /// </summary>
        public MelnoZa.Common.Options.Option Option(string key) => key == "PageType" ? pageType : null;
        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => defaultValue;
        public object GetOptionValueOrDefaultValue(string key, object defaultValue) => defaultValue;
        public void ResetAllOptionsToDefaultValues() { }
        public bool TryGetOption<T>(string key, out T option) where T : MelnoZa.Common.Options.Option { option = null; return false; }
        public bool TryGetOption(string key, out MelnoZa.Common.Options.Option option) { option = null; return false; }
        public bool TryGetOptionValue<T>(string key, out T value) { value = default; return false; }
        public bool TryGetOptionValue(string key, out object value) { value = null; return false; }
        public bool Contains(string optionName) => false;
    }
}

namespace PropshaftBalancing.Tests
{
    /// <summary>
    /// The printer stand-in (stubs/cups): loaded before System.Drawing looks for CUPS, so that its
    /// "libcups.so.2" is the one Mono finds.
    /// </summary>
    internal static class PrinterStandIn
    {
        static PrinterStandIn()
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcups.so.2");
            // On glibc, 0x102 is RTLD_NOW | RTLD_GLOBAL: symbols are bound at once and made
            // global. The library is then already loaded when System.Drawing asks for
            // libcups.so.2.
            if (dlopen(path, 0x102) == IntPtr.Zero)
            {
                throw new InvalidOperationException("The printer stand-in is missing: run make -C stubs before the tests.");
            }
        }

        /// <summary>
        /// Calling this runs the static constructor. A missing library then surfaces as a
        /// TypeInitializationException, and every later call repeats it.
        /// </summary>
        public static void Load()
        {
        }

        [System.Runtime.InteropServices.DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);
    }
}
