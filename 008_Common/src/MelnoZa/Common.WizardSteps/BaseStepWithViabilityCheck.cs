/*
 * A wizard step that, while it is shown, re-checks on every Application.Idle whether the wizard
 * may continue, and blocks navigation while it may not. When CheckWizardViability turns false, the
 * current Next and Back enabled states are saved and both buttons are disabled. When it turns true
 * again, the saved states are restored. The idle handler is attached in OnShowStep and detached on
 * Next, on Back, when the step leaves its wizard, or when the step is no longer visible inside a
 * Form.
 */
using System;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{
    public class BaseStepWithViabilityCheck : BaseStep
    {
        /// <summary>
        /// These hold the button states saved when the step turns unviable, and are restored when
        /// it turns viable again.
        /// </summary>
        private bool _originalBackEnabled;
        private bool _originalNextEnabled;
        /// <summary>
        /// This starts true, so the first unviable result is seen as a change and disables the
        /// buttons.
        /// </summary>
        private bool _wasViable;

        protected override void OnNext()
        {
            Application.Idle -= HandleCheckWizardInViability;
            base.OnNext();
        }

        protected override void OnBack()
        {
            Application.Idle -= HandleCheckWizardInViability;
            base.OnBack();
        }

        /// <summary>
        /// Detaching here stops a step removed from its wizard from being polled on idle.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (Wizard is null)
            {
                Application.Idle -= HandleCheckWizardInViability;
            }
        }

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            base.OnShowStep(e);
            Application.Idle += HandleCheckWizardInViability;
        }

        /// <summary>
        /// Subclasses override this; the default keeps the wizard usable, so the buttons are never
        /// touched.
        /// </summary>
        protected virtual bool CheckWizardViability()
        {
            return true;
        }

        private bool IsVisible()
        {
            // Walks up the parents while each one is visible. The step counts as visible only if
            // the topmost parent is a Form, so a hidden panel or an unparented control gives
            // false.
            for (Control control = this; control.Visible; control = control.Parent)
            {
                if (control.Parent is null)
                    return control is Form;
            }
            return false;
        }

        private void HandleCheckWizardInViability(object sender, EventArgs e)
        {
            // The handler detaches itself once the step is gone or hidden, so it doesn't keep
            // running on every idle.
            if (Wizard is null || !IsVisible())
            {
                Application.Idle -= HandleCheckWizardInViability;
            }
            else
            {
                var isWizardUsable = CheckWizardViability();
                // Buttons change only on a flip. For example, true, false, false saves the states
                // and disables the buttons once, and a later true restores them.
                if (isWizardUsable != _wasViable)
                {
                    _wasViable = isWizardUsable;
                    if (_wasViable)
                    {
                        Wizard.NextEnabled = _originalNextEnabled;
                        Wizard.BackEnabled = _originalBackEnabled;
                    }
                    else
                    {
                        _originalNextEnabled = Wizard.NextEnabled;
                        _originalBackEnabled = Wizard.BackEnabled;
                        Wizard.NextEnabled = false;
                        Wizard.BackEnabled = false;
                    }
                }
            }
        }
        public BaseStepWithViabilityCheck() : base()
        {
            _originalBackEnabled = true;
            _originalNextEnabled = true;
            _wasViable = true;
        }
    }
}
