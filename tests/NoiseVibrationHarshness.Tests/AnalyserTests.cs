using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaVik.Signals;
using BrivaVik.Units;
using MelnoZa.Common;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.AnalyserUnit;
using Velbebex.Numerics;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class AnalyserTests
    {
        private readonly Host host;

        public AnalyserTests(Host host) => this.host = host;

        // N4: the Signal chain view averages the spectra of a group's channels over the channels that gave a spectrum: a
        // channel of 2 beside a channel without a spectrum averages to 2 (the divisor counted both, which halved it).
        [Fact]
        public void N04_TheAveragedSpectrumCountsOnlyChannelsWithASpectrum()
        {
            var results = new List<IVibrationAnalyserAllChannelResults> { new ChannelResults(new SignalF(new float[] { 2, 2, 2 })), new ChannelResults(null) };
            var average = (IVibrationAnalyserAllChannelResults)Activator.CreateInstance(typeof(VibrationAnalyser).Assembly.GetType("AveragedSpectrumAnalysis"), results, null);

            Assert.Equal(new float[] { 2, 2, 2 }, average.UnscaledSpectrum.Data);
        }

        // N2: the set-up wizard's engine step shows its prompt and its description each on its own, wide enough for the
        // text (both labels were 20 pixels wide at the same place: their words lay over one another, a few letters a line).
        [Fact]
        public void N02_TheEngineStepsPromptAndDescriptionAreReadable()
        {
            var plugIn = host.OpenPlugIn();
            var labels = host.Ui(() =>
            {
                var services = (IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
                using var step = (Control)services.GetRequiredService(typeof(VibrationAnalyser).Assembly.GetType("EngineInformationStep"));
                Label Label(string name) => (Label)step.Controls[name];
                return new[] { Label("_promptLabel"), Label("_description") }.Select(l => (l.Bounds, TextRenderer.MeasureText(l.Text, l.Font).Width)).ToArray();
            });

            Assert.False(labels[0].Bounds.IntersectsWith(labels[1].Bounds), $"{labels[0].Bounds} over {labels[1].Bounds}");
            Assert.All(labels, l => Assert.True(l.Width <= l.Bounds.Width, $"{l.Width} pixels of text in {l.Bounds}"));
        }

        /// <summary>A channel's analysis with only its spectrum.</summary>
        private sealed class ChannelResults(SignalF spectrum) : IVibrationAnalyserAllChannelResults
        {
            public ScopeChannelIndex ChannelIndex => ScopeChannelIndex.ChannelA;
            public string ListViewTitle => "A";
            public string TooltipHeader => "A";
            public NumericRange<double> DataRange => default;
            public UnitBase FrequencyUnit => null;
            public SIUnitBase UnitBase => null;
            public SignalF Spectrum => spectrum;
            public SignalF UnscaledSpectrum => spectrum;
            public SpectrumMarkerPoints[] MarkerPoints => Array.Empty<SpectrumMarkerPoints>();
            public string Notes => string.Empty;
            public SignalF NormalizedRoadSpeedDisplay => null;
            public SignalF NormalizedRpmDisplay => null;
            public int Gear => -1;
            public IEnumerable<VibrationResultSet> ReportResults => Array.Empty<VibrationResultSet>();
        }
    }
}
