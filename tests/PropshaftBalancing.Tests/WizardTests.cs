using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using PropshaftBalancing.Config;
using PropshaftBalancing.Device;
using PropshaftBalancing.Wizard;
using PropshaftBalancing.Wizard.Stages;
using Xunit;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB2: the balancing setup wizard.</summary>
    public class WizardTests
    {
        public WizardTests()
        {
            Ipp.Register();
            HostFeatures.Install();
        }

        /// <summary>The wizard as the OEM menu opens it, for a scope that takes the BNC+ accelerometer adaptor on any channel.</summary>
        private static BalanceSetupWizard Wizard(Config.Interfaces.IBalanceConfig config)
        {
            var probes = new AllowedIntelligentProbes();
            probes.AllowProbesOnAnyChannel(Velbebex.Interfaces.DalDefinitions.VelbebexConnectProbe.qdIepeBnc);
            return new(null, config, new BalanceDeviceController(StrobeInitialisation.SetUpDeviceNoTrigger, _ => true), probes);
        }

        [Fact]
        public void WizardTakesTheWeightStagesOfTheConfigurationAndSetsItsSpeed()
        {
            var nuts = (NutStrobeBalancingConfig)StandardBalancingConfigurations.M156Prop;
            using var wizard = Wizard(nuts);
            using var jubilee = Wizard(new JubileeStrobeBalanceConfig { TrialWeight = 18, Diameter = 80 });

            Assert.Equal(["PSConnectStage"], wizard.GetNamesOfFirstStepThroughToLastStep().Take(1));
            Assert.Equal(["NutPlacementConfigStage", "NoOfBoltsStage", "BalancingNotesStage", "RPMStage", "BalanceCopmletedStep"],
                         wizard.GetNamesOfFirstStepThroughToLastStep().Skip(8));
            Assert.Equal(["JubileeWeightConfigStage", "JubileeShaftDiamStage", "BalancingNotesStage", "RPMStage", "BalanceCopmletedStep"],
                         jubilee.GetNamesOfFirstStepThroughToLastStep().Skip(8));

            wizard.Show();
            var speed = wizard.GetStep("RPMStage");
            ((CheckBox)speed.Controls.Find("checkBox1", true).Single()).Checked = true;
            speed.Controls.Find("tb_SetRPM", true).Single().Text = "1800";
            var bolts = (NoOfBoltsStage)wizard.GetStep("NoOfBoltsStage");
            bolts.Value = 8;

            Assert.Equal(1800, nuts.DesiredRPM);
            Assert.Equal(8, nuts.NumberOfPositions);
        }
    }
}
