using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using QuavoRix;
using Velbebex.Devices;
using Timer = System.Windows.Forms.Timer;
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
        public void AConfigurationChosenInTheOemMenuIsSetUpThroughTheWizard()
        {
            string[] steps = null;
            HostFeatures.WithTheHostsOwn(() =>
            {
                var plugIn = (HellCatPlugIn)new PropshaftBalancingPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => null, _ => { }));
                using var menu = ViewTests.ClickThroughMenu(tag => tag is BalancingCategory { Description: "Strobe_Balancing" },
                                                            tag => tag is NutStrobeBalancingConfig);
                using var timer = new Timer { Interval = 200 };
                timer.Tick += (_, _) =>
                {
                    var wizard = Application.OpenForms.OfType<BalanceSetupWizard>().FirstOrDefault(w => w.Visible);
                    steps ??= wizard?.GetNamesOfFirstStepThroughToLastStep().ToArray();
                    wizard?.Close();
                };
                timer.Start();
                _ = plugIn.Control;
            });

            Assert.Equal(["PSConnectStage", "InterfaceSelectionStage"], steps.Take(2));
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
