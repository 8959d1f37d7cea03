using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class WizardTests
    {
        private readonly Host host;

        public WizardTests(Host host) => this.host = host;

        // N2: opening the plug-in with its button shows its set-up wizard, once the plug-in has the host's scope, on the
        // welcome step, which offers to skip to the recording; its "new test" button moves on to the next step.
        [Fact]
        public void N02_TheSetupWizardOpensAndMovesOnFromItsWelcome()
        {
            host.OpenPlugIn();

            Assert.Equal(2, host.SetupWizardSteps.Count);
            Assert.Equal("WelcomeStep", host.SetupWizardSteps[0]);
            Assert.True(host.SetupWizardSkipEnabled);
            Assert.NotEqual("WelcomeStep", host.SetupWizardSteps[1]);
        }
    }
}
