using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages
{
    /// <summary>Wizard stage that shows how to mount the optical sensor and its reflective mark.</summary>
    public class MountOptoStage : BaseStepNoHelp
    {
        public MountOptoStage(IBalanceConfig config)
        {
            Name = nameof(MountOptoStage);
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
            layout.Controls.Add(new Label { Text = Resources.MountOptoText, AutoSize = true, Dock = DockStyle.Fill }, 0, 0);
            layout.Controls.Add(new PictureBox { Image = Resources.Optocoupler, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill }, 0, 1);
            Controls.Add(layout);
            Controls.SetChildIndex(layout, 0);
        }
    }

    /// <summary>Base of the stages that ask for one number of the configuration.</summary>
    public abstract class ConfigValueStage : BaseStepNoHelp
    {
        private readonly Func<decimal> read;
        private readonly Action<decimal> write;
        private readonly NumericUpDown valueUpDown;

        protected ConfigValueStage(string caption, decimal minimum, decimal maximum, int decimalPlaces, Func<decimal> read, Action<decimal> write)
        {
            Name = GetType().Name;
            this.read = read;
            this.write = write;
            valueUpDown = new NumericUpDown { Minimum = minimum, Maximum = maximum, DecimalPlaces = decimalPlaces, Anchor = AnchorStyles.Left };
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(valueUpDown, 1, 0);
            Controls.Add(layout);
            Controls.SetChildIndex(layout, 0);
            Controls.SetChildIndex(Description, 0);
            valueUpDown.ValueChanged += (_, _) => this.write(valueUpDown.Value);
        }

        /// <summary>The value shown.</summary>
        public decimal Value
        {
            get => valueUpDown.Value;
            set => valueUpDown.Value = Math.Max(valueUpDown.Minimum, Math.Min(valueUpDown.Maximum, value));
        }

        /// <summary>Shows the configuration's value, which an earlier stage may have changed.</summary>
        protected override void OnShowStep(ShowStepEventArgs e)
        {
            Value = read();
            base.OnShowStep(e);
        }
    }

    /// <summary>Wizard stage that asks for the number of bolts of the flange: the positions the nuts go on.</summary>
    public class NoOfBoltsStage : ConfigValueStage
    {
        public NoOfBoltsStage(INutPlacementBalanceConfig config)
            : base(Resources.NumberOfBoltsCaption, 3, 12, 0, () => config.NumberOfPositions, value => config.NumberOfPositions = (int)value)
        {
        }
    }

    /// <summary>Wizard stage that asks for the diameter (mm) of the shaft the jubilee clip goes round.</summary>
    public class JubileeShaftDiamStage : ConfigValueStage
    {
        public JubileeShaftDiamStage(IJubileeWeightBalanceConfig config)
            : base(Resources.ShaftDiameterCaption, 10, 500, 1, () => (decimal)config.Diameter, value => config.Diameter = (double)value)
        {
        }
    }
}
