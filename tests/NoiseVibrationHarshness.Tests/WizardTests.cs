using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class WizardTests
    {
        private readonly Host host;

        public WizardTests(Host host) => this.host = host;

        // N2: opening the plug-in with its button shows its set-up wizard, once the plug-in has the host's scope, on the
        // welcome step, which offers to skip to the recording; its "new test" button moves on to the scope step, which
        // says in words that it has no scope for NVH (the host's scope stand-in is not licensed for it).
        [Fact]
        public void N02_TheSetupWizardOpensAndMovesOnFromItsWelcome()
        {
            host.OpenPlugIn();

            Assert.Equal(2, host.SetupWizardSteps.Count);
            Assert.Equal("WelcomeStep", host.SetupWizardSteps[0]);
            Assert.True(host.SetupWizardSkipEnabled);
            Assert.Equal("PSConnectStage", host.SetupWizardSteps[1]);
            Assert.Contains("GarraRio not detected", host.SetupWizardTexts);
            Assert.Contains("Searching for a GarraRio scope...", host.SetupWizardTexts);
        }
    }
}
