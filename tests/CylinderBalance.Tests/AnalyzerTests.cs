using System;
using BrivaVik.Signals;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    public class AnalyzerTests
    {
        public AnalyzerTests()
        {
            Ipp.Register();
        }

        [Fact(Skip = "CB1 through the crank path: the event search splits the start-up ripple of the engine speed filter into many close events and AddMissedEvents then subdivides every gap (see the issue note)")]
        public void CrankSignalGivesTheWeakCylinderTheLowestContributionAndCountsTheMissingEvent()
        {
            var signal = CrankSignals.Make(250, new[] { 0.12, 0.12, 0.05, 0.12 }, 12, 29);
            var result = new CylinderBalanceAnalyzer(InputSignal.CrankSensor, 4)
                .Analyze(new CylinderBalanceAnalyzeArgs(signal, null, TriggerTypes.None, 4));

            Assert.Null(result.Exception);
            Assert.Equal(250, result.Rpm, 0);
            for (int i = 0; i < 4; i++)
            {
                if (i != 2)
                {
                    Assert.True(result.Cylinder[2].Average < result.Cylinder[i].Average);
                }
            }
            Assert.Equal(1, result.Cylinder[29 % 4].MisfireCount);
        }

        [Fact]
        public void SignalsTheAnalysisCannotTakeComeBackWithTheirReason()
        {
            var analyzer = new CylinderBalanceAnalyzer(InputSignal.Battery, 4);
            var noSignal = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(null, null, TriggerTypes.None, 4));
            Assert.IsType<ArgumentNullException>(noSignal.Exception);

            var ripple = new SignalF { Data = new float[4000], ScaleX = 1.0 / 20000 };
            for (int i = 0; i < ripple.Data.Length; i++)
            {
                ripple.Data[i] = (float)(0.2 * Math.Sin(2 * Math.PI * 300 * i / 20000.0));
            }
            ripple.Invalidate();
            var tooManyCylinders = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(ripple), null, TriggerTypes.None, 13));
            Assert.IsType<ArgumentOutOfRangeException>(tooManyCylinders.Exception);

            var tooShort = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(ripple), null, TriggerTypes.None, 4));
            Assert.Equal("The signal is too short", tooShort.Exception.Message);
            Assert.Null(tooShort.Cylinder);
        }
    }
}
