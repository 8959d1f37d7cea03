/*
 * Remembers the index that was selected before the most recent selection change.
 */
using System;
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
    public class AdvancedComboBox : ComboBox
    {
        int currentSelectedIndex = -1;
        int previouslySelectedIndex = -1;

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int PreviouslySelectedIndex
        {
            get
            {
                return previouslySelectedIndex;
            }
            private set
            {
                previouslySelectedIndex = value;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            PreviouslySelectedIndex = currentSelectedIndex;
            base.OnSelectedIndexChanged(e);
            // Updated after the base call, so SelectedIndexChanged handlers see the old index in
            // PreviouslySelectedIndex; selecting 2 then 5 gives 2 during the second event, and it
            // is -1 before any change.
            currentSelectedIndex = this.SelectedIndex;

        }
    }
}
