/*
 * Wraps a check box so that a change the user makes is first offered to the
 * UserCheckStateChangeConfirmation handlers, which may cancel it so the box returns to its
 * previous state. Changes made through SetCheckState or SetChecked are not offered to those
 * handlers. OnCheckedChanged only sets a flag instead of raising CheckedChanged.
 * OnCheckStateChanged raises CheckedChanged and then CheckStateChanged, and only once the change
 * is accepted.
 */
using System;
using System.Windows.Forms;

namespace Velbebex.Windows.Forms
{
    public class CancelableCheckBox : CheckBox
    {
        public event EventHandler<CheckBoxCheckedCancelEventArgs> UserCheckStateChangeConfirmation;

        #region Fields

        private CheckState lastCheckState; // the last user check state or the last programmatically set check state

        /// <summary>
        /// True only while SetCheckState assigns the state, so that OnCheckStateChanged can tell
        /// that assignment apart from a user's click.
        /// </summary>
        private bool changingCheckStateProgrammatically;

        /// <summary>
        /// True while a cancelled change is being undone, so both overrides return at once, no
        /// events are raised for the revert and lastCheckState keeps its value.
        /// </summary>
        private bool suppressCheckStateFromUserConfirmationEvent;

        /// <summary>
        /// Set when OnCheckedChanged runs and cleared in the finally of OnCheckStateChanged, so the
        /// held-back CheckedChanged is raised at most once for each accepted change.
        /// </summary>
        private bool checkingStateReentrancyPrevention;

        #endregion

        public virtual void OnUserCheckStateChangeConfirmation(CheckBoxCheckedCancelEventArgs e)
        {
            if (UserCheckStateChangeConfirmation is null)
                return;

            UserCheckStateChangeConfirmation(this, e);
        }

        public void SetCheckState(CheckState checkState)
        {
            changingCheckStateProgrammatically = true;
            try
            {
                base.CheckState = checkState;
            }
            finally
            {
                changingCheckStateProgrammatically = false;
            }
        }

        /// <summary>
        /// Indeterminate counts as checked in base.Checked, so SetChecked(true) on an indeterminate
        /// box leaves it indeterminate.
        /// </summary>
        public void SetChecked(bool value)
        {
            if (value != base.Checked)
                SetCheckState(value ? CheckState.Checked : CheckState.Unchecked);
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            if (suppressCheckStateFromUserConfirmationEvent)
                return;

            try
            {
                if (changingCheckStateProgrammatically)
                {
                    // The state is compared with lastCheckState, not with the value before the
                    // assignment, so setting the state back to the last recorded value raises
                    // nothing.
                    if (lastCheckState != this.CheckState)
                    {
                        if (checkingStateReentrancyPrevention)
                            base.OnCheckedChanged(EventArgs.Empty);

                        base.OnCheckStateChanged(e);

                        lastCheckState = this.CheckState;
                    }
                }
                else
                {
                    if (lastCheckState != this.CheckState)
                    {
                        var cancelArgs = new CheckBoxCheckedCancelEventArgs(false, lastCheckState, CheckState);
                        OnUserCheckStateChangeConfirmation(cancelArgs);
                        if (cancelArgs.Cancel)
                        {
                            suppressCheckStateFromUserConfirmationEvent = true;
                            try
                            {
                                // This assignment runs both overrides again, and they return early
                                // because the suppress flag is set.
                                CheckState = lastCheckState;
                            }
                            finally
                            {
                                suppressCheckStateFromUserConfirmationEvent = false;
                            }
                        }
                        else
                        {
                            if (checkingStateReentrancyPrevention)
                                base.OnCheckedChanged(EventArgs.Empty);

                            base.OnCheckStateChanged(e);

                            lastCheckState = this.CheckState;
                        }
                    }
                }
            }
            finally
            {
                checkingStateReentrancyPrevention = false;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (suppressCheckStateFromUserConfirmationEvent)
                return;

            checkingStateReentrancyPrevention = true;
        }
    }
}
