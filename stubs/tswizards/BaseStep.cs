// Stands in for the TSWizards wizard library (BaseWizard, BaseStep and their step list and event data), outside code
// that the host's and plug-ins' wizards derive from and that the source does not hold. Compiled into MelnoZa.Common.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TSWizards
{
    /// <summary>
    /// One page of a <see cref="BaseWizard"/>. Steps are linked by name through <see cref="NextStep"/> and
    /// <see cref="PreviousStep"/>; the wizard calls the On... methods as it moves.
    /// </summary>
    public class BaseStep : UserControl
    {
        /// <summary>The step's description line (its text is <see cref="StepDescription"/>).</summary>
        protected Label Description;

        public BaseStep()
        {
            // as a designer's InitializeComponent does: a derived step's OnLayout runs before its own fields are set
            SuspendLayout();
            Description = new Label
            {
                Name = "Description",
                Dock = DockStyle.Top,
                Height = 36,
                Text = "StepDescription"
            };
            Controls.Add(Description);
            ResumeLayout(false);
        }

        /// <summary>Raised each time the step is shown.</summary>
        public event EventHandler<ShowStepEventArgs> ShowStep;

        /// <summary>The wizard that shows this step, or null while the step is not shown.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseWizard Wizard
        {
            get
            {
                for (Control control = Parent; control != null; control = control.Parent)
                {
                    if (control is BaseWizard wizard)
                    {
                        return wizard;
                    }
                }
                return null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string StepTitle { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string StepDescription
        {
            get { return Description.Text; }
            set { Description.Text = value; Description.Visible = !string.IsNullOrEmpty(value); } // an empty line hides nothing under it
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NextStep { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string PreviousStep { get; set; }

        /// <summary>When true, moving forward from this step finishes the wizard.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsFinishStep { get; set; }

        protected virtual void OnShowStep(ShowStepEventArgs e)
        {
            ShowStep?.Invoke(this, e);
        }

        /// <summary>Called before the wizard moves forward; set <see cref="CancelEventArgs.Cancel"/> to stay.</summary>
        protected virtual void OnValidateStep(CancelEventArgs e)
        {
        }

        /// <summary>Called as the wizard leaves this step forward.</summary>
        protected virtual void OnNext()
        {
        }

        /// <summary>Called as the wizard leaves this step backward.</summary>
        protected virtual void OnBack()
        {
        }

        /// <summary>Called when the wizard finishes on this step.</summary>
        protected virtual void OnFinish()
        {
        }

        internal void RaiseShowStep(ShowStepEventArgs e) => OnShowStep(e);

        internal void RaiseValidateStep(CancelEventArgs e) => OnValidateStep(e);

        internal void RaiseNext() => OnNext();

        internal void RaiseBack() => OnBack();

        internal void RaiseFinish() => OnFinish();

        /// <summary>The step directions under the names steps compare with (<c>StepDirection.Forward</c>).</summary>
        protected static class StepDirection
        {
            public const BaseWizard.StepDirection Forward = BaseWizard.StepDirection.Forward;
            public const BaseWizard.StepDirection Back = BaseWizard.StepDirection.Back;
            public const BaseWizard.StepDirection Backward = BaseWizard.StepDirection.Backward;
        }

        /// <summary>The step directions under the names steps compare with (<c>Direction.Back</c>).</summary>
        protected static class Direction
        {
            public const BaseWizard.StepDirection Forward = BaseWizard.StepDirection.Forward;
            public const BaseWizard.StepDirection Back = BaseWizard.StepDirection.Back;
        }
    }
}
