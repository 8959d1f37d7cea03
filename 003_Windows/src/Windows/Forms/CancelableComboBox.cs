/*
 * Lets the user's choice in a drop-down-list combo box be cancelled: before it is committed,
 * UserIndexChangeConfirmation handlers get the old and new index and may refuse it, and then the
 * old index is put back without raising SelectedIndexChanged. Both selection events are ignored
 * while the list is open, and closing the list replays them in order. Other drop-down styles pass
 * every event straight to the base class.
 */
using System;
using System.Linq;
using System.Windows.Forms;


namespace Velbebex.Windows.Forms
{
    public class CancelableComboBox : ComboBox
    {
        #region Fields

        /// <summary>
        /// The last accepted index, or the index found on entering the control, where -1 means
        /// nothing is selected.
        /// </summary>
        private int lastSelectedIndexValueByUser = -1;

        private bool changingSelectedIndexProgrammatically = false;

        #endregion

        #region Events

        public event EventHandler<ComboBoxChangedCancelableEventArgs> UserIndexChangeConfirmation;

        #endregion

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            if (this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                if (this.DroppedDown) // a pick in the open list is asked about when it closes (Mono commits before)
                    return;

                if (lastSelectedIndexValueByUser != this.SelectedIndex)
                {
                    if (IsUserIndexChangeConfirmed())
                    {
                        base.OnSelectionChangeCommitted(e);
                    }
                    else
                    {
                        // Keeps OnSelectedIndexChanged from treating the revert as a new choice
                        // and updating the baseline.
                        changingSelectedIndexProgrammatically = true;

                        try
                        {
                            // A value of -1 passes this check and clears the selection, while an
                            // index past the end of a shorter list leaves the selection as it is.
                            if (lastSelectedIndexValueByUser < base.Items.Count)
                                this.SelectedIndex = lastSelectedIndexValueByUser;
                        }
                        finally
                        {
                            changingSelectedIndexProgrammatically = false;
                        }
                    }
                }
            }
            else
            {
                base.OnSelectionChangeCommitted(e);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                if (changingSelectedIndexProgrammatically || this.DroppedDown)
                    return;

                if (lastSelectedIndexValueByUser != this.SelectedIndex)
                {
                    lastSelectedIndexValueByUser = this.SelectedIndex;
                    base.OnSelectedIndexChanged(e);
                }
            }
            else
            {
                base.OnSelectedIndexChanged(e);
            }

        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            if (this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                // The commit has to run first because it compares against
                // lastSelectedIndexValueByUser, which OnSelectedIndexChanged would otherwise have
                // already moved to the new index. After a cancel, the index matches the old value
                // again, so the second call raises nothing.
                OnSelectionChangeCommitted(e);
                OnSelectedIndexChanged(e);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Takes the current index as the baseline that the user's next choice is compared
            // with.
            lastSelectedIndexValueByUser = this.SelectedIndex;
            base.OnEnter(e);
        }

        protected virtual void OnUserIndexChangeConfirmation(ComboBoxChangedCancelableEventArgs e)
        {
            if (UserIndexChangeConfirmation is null)
                return;

            UserIndexChangeConfirmation(this, e);
        }

        private bool IsUserIndexChangeConfirmed()
        {
            var cancelArgs = new ComboBoxChangedCancelableEventArgs(false, lastSelectedIndexValueByUser, this.SelectedIndex);
            OnUserIndexChangeConfirmation(cancelArgs);

            return cancelArgs.Cancel == false;
        }
    }
}
