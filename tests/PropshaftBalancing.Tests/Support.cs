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
            var turns = Rpm / 60 / SampleRate;
            for (var i = 0; i < samples; i++)
            {
                var fraction = i * turns % 1.0;
                data[i] = fraction < 0.025 || fraction > 0.975 ? 5f : 0f;
            }

            return Signal(data);
        }

        public SignalF Vibration(Complex imbalance, int samples)
        {
            var data = new float[samples];
            var omega = 2 * Math.PI * Rpm / 60 / SampleRate;
            for (var i = 0; i < samples; i++)
            {
                data[i] = (float)(Gain * imbalance.Magnitude * Math.Cos(omega * i - imbalance.Phase - Lag));
            }

            return Signal(data);
        }

        private static SignalF Signal(float[] data) => new SignalF(data) { ScaleX = 1 / SampleRate };
    }

    /// <summary>The device controller of a test: hands the analyser the captures the test makes, one at a time.</summary>
    internal sealed class CaptureFeed : BaseDeviceController
    {
        private readonly AutoResetEvent analysed = new(false);

        /// <summary>Becomes the controller of <paramref name="analyser"/>.</summary>
        public CaptureFeed(IBalanceAnalyser analyser)
        {
            analyser.PropertyChanged += (_, e) =>
            {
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
            while (!done())
            {
                if (watch.Elapsed > TimeSpan.FromMinutes(2))
                {
                    throw new TimeoutException("The step did not finish.");
                }

                OnNewData(vibration(), vibration2(), strobe());
                analysed.WaitOne(TimeSpan.FromSeconds(30));
            }
        }
    }

    /// <summary>The balancing view as the analysers see it: collects the text and answers questions with yes.</summary>
    internal sealed class TextView : IBalanceUIControl
    {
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

        public void ShowMessageBox(string text, string caption) => AddText(text);

        public bool ShowMessageBoxYesNo(string text, string caption) => true;
    }
}
