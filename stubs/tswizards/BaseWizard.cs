// Stands in for the TSWizards wizard library (BaseWizard, BaseStep and their step list and event data), outside code
// that the host's and plug-ins' wizards derive from and that the source does not hold. Compiled into MelnoZa.Common.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TSWizards
{
    /// <summary>
    /// A wizard form: a header (<see cref="WizardTop"/>), the current step in <see cref="PanelStep"/>, and
    /// Help, Back, Next and Cancel buttons. Steps are added by name and linked by their NextStep/PreviousStep;
    /// the wizard starts at <see cref="FirstStepName"/> and finishes when it moves forward from a finish step
    /// or from a step whose NextStep names no step.
    /// </summary>
    public class BaseWizard : Form
    {
        public enum StepDirection
        {
            Forward = 0,
            Back = 1,
            Backward = Back,
            Reverse = Back
        }

        protected Panel WizardTop;
        protected Panel PanelStep;
        protected Button Back;
        protected Button Next;
        protected Button Cancel;
        protected Button _helpButton;

        private readonly Label titleLabel;
        private readonly PictureBox logoBox;
        private readonly Panel buttonPanel;
        private readonly StepCollection steps = new StepCollection();
        private BaseStep currentStep;
        private string title = string.Empty;
        private bool stepsLoaded;

        public BaseWizard()
        {
            SuspendLayout();
            WizardTop = new Panel { Name = "WizardTop", Dock = DockStyle.Top, Height = 64, BackColor = SystemColors.Window };
            logoBox = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.Zoom };
            titleLabel = new Label { Dock = DockStyle.Fill, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            WizardTop.Controls.Add(titleLabel);
            WizardTop.Controls.Add(logoBox);

            PanelStep = new Panel { Name = "PanelStep", Dock = DockStyle.Fill };

            buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            _helpButton = new Button { Name = "_helpButton", Text = "Help", Location = new Point(8, 8), Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            Back = new Button { Name = "Back", Text = "< Back", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Next = new Button { Name = "Next", Text = "Next >", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Cancel = new Button { Name = "Cancel", Text = "Cancel", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Cancel.Location = new Point(buttonPanel.Width - Cancel.Width - 8, 8);
            Next.Location = new Point(Cancel.Left - Next.Width - 8, 8);
            Back.Location = new Point(Next.Left - Back.Width, 8);
            buttonPanel.Controls.AddRange(new Control[] { _helpButton, Back, Next, Cancel });

            Back.Click += (sender, e) => MoveBack();
            Next.Click += (sender, e) => MoveNext();
            Cancel.Click += (sender, e) =>
            {
                DialogResult = DialogResult.Cancel;
                Close();
            };

            Controls.Add(PanelStep);
            Controls.Add(buttonPanel);
            Controls.Add(WizardTop);
            ClientSize = new Size(500, 360);
            ResumeLayout(false);
        }

        /// <summary>Raised when the wizard is first shown, before its first step, so steps can be added.</summary>
        public event EventHandler LoadSteps;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title
        {
            get { return title; }
            set
            {
                title = value ?? string.Empty;
                titleLabel.Text = string.IsNullOrEmpty(currentStep?.StepTitle) ? title : currentStep.StepTitle;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image Logo
        {
            get { return logoBox.Image; }
            set { logoBox.Image = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string FirstStepName { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StepCollection Steps => steps;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool NextEnabled
        {
            get { return Next.Enabled; }
            set { Next.Enabled = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool BackEnabled
        {
            get { return Back.Enabled; }
            set { Back.Enabled = value; }
        }

        public void SetHelpButtonVisibility(bool visible)
        {
            _helpButton.Visible = visible;
        }

        public void AddStep(string name, BaseStep step)
        {
            steps.Add(name, step);
        }

        public BaseStep GetStep(string name)
        {
            return name == null ? null : steps[name];
        }

        public string GetStepName(BaseStep step)
        {
            foreach (System.Collections.DictionaryEntry entry in steps)
            {
                if (ReferenceEquals(entry.Value, step))
                {
                    return (string)entry.Key;
                }
            }
            return null;
        }

        /// <summary>The names of the steps from the first step along each NextStep to the last.</summary>
        public string[] GetNamesOfFirstStepThroughToLastStep()
        {
            var names = new List<string>();
            for (string name = FirstStepName; steps.Contains(name) && !names.Contains(name); name = steps[name].NextStep)
            {
                names.Add(name);
            }
            return names.ToArray();
        }

        /// <summary>Adds <paramref name="step"/> under <paramref name="name"/> and links it after the step <paramref name="existingStepName"/>.</summary>
        public void InsertStepAfter(string existingStepName, BaseStep step, string name)
        {
            BaseStep previous = steps[existingStepName];
            step.PreviousStep = existingStepName;
            step.NextStep = previous.NextStep;
            BaseStep following = GetStep(previous.NextStep);
            if (following != null)
            {
                following.PreviousStep = name;
            }
            previous.NextStep = name;
            if (string.IsNullOrEmpty(step.StepTitle))
            {
                step.StepTitle = previous.StepTitle;
            }
            AddStep(name, step);
        }

        /// <summary>Removes the step <paramref name="name"/> and links the steps before and after it to each other.</summary>
        public void RemoveStepAndRelinkSurroundingSteps(string name, bool dispose)
        {
            BaseStep step = GetStep(name);
            if (step == null)
            {
                return;
            }
            BaseStep previous = GetStep(step.PreviousStep);
            BaseStep following = GetStep(step.NextStep);
            if (previous != null)
            {
                previous.NextStep = step.NextStep;
            }
            if (following != null)
            {
                following.PreviousStep = step.PreviousStep;
            }
            if (FirstStepName == name)
            {
                FirstStepName = step.NextStep;
            }
            steps.Remove(name);
            if (ReferenceEquals(step, currentStep))
            {
                PanelStep.Controls.Remove(step);
                currentStep = null;
            }
            if (dispose)
            {
                step.Dispose();
            }
        }

        public void MoveNext()
        {
            MoveStep(StepDirection.Forward);
        }

        public void MoveBack()
        {
            MoveStep(StepDirection.Back);
        }

        /// <summary>
        /// Leaves the current step in <paramref name="direction"/>, to <paramref name="stepName"/> when given,
        /// else to the step's NextStep or PreviousStep. Moving forward first validates the step, and finishes
        /// the wizard from a finish step or when there is no next step.
        /// </summary>
        public void MoveStep(StepDirection direction, string stepName = null)
        {
            BaseStep step = currentStep;
            if (step == null)
            {
                return;
            }

            if (direction == StepDirection.Forward)
            {
                var validation = new CancelEventArgs();
                step.RaiseValidateStep(validation);
                if (validation.Cancel)
                {
                    return;
                }

                string target = stepName ?? step.NextStep;
                if (step.IsFinishStep || !steps.Contains(target))
                {
                    step.RaiseFinish();
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                step.RaiseNext();
                ShowStep(target, direction);
            }
            else
            {
                string target = stepName ?? step.PreviousStep;
                if (steps.Contains(target))
                {
                    step.RaiseBack();
                    ShowStep(target, direction);
                }
            }
        }

        /// <summary>Moves straight to the step <paramref name="stepName"/>.</summary>
        public void MoveTo(string stepName)
        {
            if (steps.Contains(stepName))
            {
                currentStep?.RaiseNext();
                ShowStep(stepName, StepDirection.Forward);
            }
        }

        protected virtual void OnLoadSteps(EventArgs e)
        {
            LoadSteps?.Invoke(this, e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!stepsLoaded)
            {
                stepsLoaded = true;
                OnLoadSteps(EventArgs.Empty);
            }
            if (steps.Contains(FirstStepName))
            {
                ShowStep(FirstStepName, StepDirection.Forward);
            }
        }

        private void ShowStep(string name, StepDirection direction)
        {
            BaseStep step = steps[name];
            if (currentStep != null && !ReferenceEquals(currentStep, step))
            {
                PanelStep.Controls.Remove(currentStep);
            }

            currentStep = step;
            step.Dock = DockStyle.Fill;
            if (!PanelStep.Controls.Contains(step))
            {
                PanelStep.Controls.Add(step);
            }

            titleLabel.Text = string.IsNullOrEmpty(step.StepTitle) ? title : step.StepTitle;
            Back.Enabled = steps.Contains(step.PreviousStep);
            Next.Enabled = true;
            Next.Text = step.IsFinishStep || !steps.Contains(step.NextStep) ? "Finish" : "Next >";
            step.RaiseShowStep(new ShowStepEventArgs(direction));
        }
    }
}
