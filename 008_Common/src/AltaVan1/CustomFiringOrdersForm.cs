/*
 * Builds a cylinder firing order from clicks on numbered buttons, one cylinder at a time. The
 * order is kept as zero-based cylinder indices in a fixed-size array, plus a cursor that points at
 * its last filled slot. Each button handler passes its index to btnFireCyl_Click, which checks the
 * click and appends the cylinder. EnableButtons then greys out cylinders that are already used or
 * out of range, and the read-only text box is refreshed with the 1-based list. Undo and Clear only
 * move the cursor back, and OK closes only once every slot is filled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Common.Controls;

namespace AltaVan1
{
    internal sealed class CustomFiringOrdersForm : Form
    {
        /// <summary>
        /// Zero-based cylinder indices in firing order; its length is the number of cylinders the
        /// order must contain and never changes after construction.
        /// </summary>
        private readonly int[] firingElement;
        /// <summary>
        /// Index of the last filled slot, so the filled count is firingIndex + 1; -1 means empty
        /// and Length - 1 means full.
        /// </summary>
        private int firingIndex = -1;

        private System.ComponentModel.IContainer components = null;
        private Button btnFire1;
        private Button btnFire2;
        private Button btnFire4;
        private Button btnFire5;
        private Button btnFire6;
        private Button btnFire3;
        private Button btnFire7;
        private Button btnFire8;
        private GroupBox grpFireButtons;
        private FlowLayoutPanel flowFireButtons;
        private Button btnFire9;
        private Button btnFire10;
        private Button btnFire11;
        private Button btnFire12;
        private TextBox txtEditFireOrder;
        private Button btnUndo;
        private Button btnClear;
        private Button btnOK;
        private Button btnCancel;

        public CustomFiringOrdersForm(int maxFireOrderLength, FiringOrder? fireOrders)
        {
            InitializeComponent();

            // An existing order is loaded as already complete, so the array takes that order's
            // length instead of maxFireOrderLength and the cursor sits on the last slot.
            if (fireOrders != null)
            {
                firingElement = fireOrders.ToArray();
                firingIndex = firingElement.Length - 1;
            }
            else
            {
                firingElement = new int[maxFireOrderLength];
                firingIndex = -1;
            }

            // Buttons and text must match the initial state before the form is shown; a loaded
            // order starts with its used cylinders disabled.
            this.EnableButtons();
            this.UpdateFireOrder();
        }

        /// <summary>
        /// Builds from the whole array, not just the filled prefix; any exception from the
        /// FiringOrder constructor is swallowed and returned as null.
        /// </summary>
        public FiringOrder? GetFiringOrder()
        {
            try
            {
                return new FiringOrder(firingElement);
            }
            catch (Exception)
            { }

            return null;
        }

        #region Static Methods
        /// <summary>
        /// Searches only the first length entries, so slots past the cursor that are left over from
        /// Undo or Clear are ignored.
        /// </summary>
        protected static bool ContainsInt(int[] a, int length, int val)
        {
            for (Int32 i = 0; i < length; i++)
            {
                if (a[i] == val)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// tmpFiringIndex is a count, not an index, because callers pass firingIndex + 1. Values
        /// are shown 1-based: elements {2,0,1} with count 3 give "3,1,2", and a count of 0 or less
        /// gives an empty string.
        /// </summary>
        protected static string FiringOrderStr(int[] tmpFiringElement, int tmpFiringIndex)
        {
            if (tmpFiringIndex <= 0)
                return string.Empty;

            Int32 val = tmpFiringElement[0] + 1;
            String retVal = val.ToString(CultureInfo.CurrentCulture);
            Int32 i;
            for (i = 1; i < tmpFiringIndex; i++)
            {
                retVal = retVal + ',' + (tmpFiringElement[i] + 1).ToString(CultureInfo.CurrentCulture);
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Format string whose single argument is the 1-based cylinder number.
        /// </summary>
        private static readonly string AlreadyExInFiring = (MelnoZa.Common.Properties.Resources.CustomFiringOrderForm_AlreadyExInFiring);
        
        /// <summary>
        /// i is zero-based; with an array of length 0 the full check is already true (-1 &gt;= -1),
        /// so no cylinder can ever be added.
        /// </summary>
        protected void btnFireCyl_Click(int i)
        {
            // The full check comes first, so clicking a duplicate on a full order reports too many
            // cylinders, not the duplicate.
            if (firingIndex >= (firingElement.Length - 1))
            {
                MessageBox.Show(MelnoZa.Common.Properties.Resources.Message_TooManyCylinders);
            }
            else if (ContainsInt(firingElement, firingIndex + 1, i))
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, AlreadyExInFiring, (i + 1).ToString(CultureInfo.CurrentCulture)));
            }
            else
            {
                // Pre-increment moves the cursor to the next free slot before writing, e.g. from
                // -1 to 0 for the first cylinder.
                firingElement[++firingIndex] = i;
                EnableButtons();
            }

            // Runs on every path, including rejected clicks, so the text box always matches the
            // cursor.
            UpdateFireOrder();
        }

        protected void UpdateFireOrder()
        {
            txtEditFireOrder.Text = FiringOrderStr(firingElement, firingIndex + 1);
        }

        protected void EnableButtons()
        {
            Int32 elementCount = firingElement.Length;
            // A button is enabled only when its cylinder index is below the array length and not
            // already in the filled prefix; the statements follow the field order, where 3 comes
            // after 6, but each checks its own index.
            btnFire1.Enabled = elementCount <= 0? false : !ContainsInt(firingElement, firingIndex + 1, 0);
            btnFire2.Enabled = elementCount <= 1? false : !ContainsInt(firingElement, firingIndex + 1, 1);
            btnFire4.Enabled = elementCount <= 3 ? false : !ContainsInt(firingElement, firingIndex + 1, 3);
            btnFire5.Enabled = elementCount <= 4 ? false : !ContainsInt(firingElement, firingIndex + 1, 4);
            btnFire6.Enabled = elementCount <= 5 ? false : !ContainsInt(firingElement, firingIndex + 1, 5);
            btnFire3.Enabled = elementCount <= 2 ? false : !ContainsInt(firingElement, firingIndex + 1, 2);
            btnFire7.Enabled = elementCount <= 6 ? false : !ContainsInt(firingElement, firingIndex + 1, 6);
            btnFire8.Enabled = elementCount <= 7 ? false : !ContainsInt(firingElement, firingIndex + 1, 7);
            btnFire9.Enabled = elementCount <= 8 ? false : !ContainsInt(firingElement, firingIndex + 1, 8);
            btnFire10.Enabled = elementCount <= 9 ? false : !ContainsInt(firingElement, firingIndex + 1, 9);
            btnFire11.Enabled = elementCount <= 10 ? false : !ContainsInt(firingElement, firingIndex + 1, 10);
            btnFire12.Enabled = elementCount <= 11 ? false : !ContainsInt(firingElement, firingIndex + 1, 11);
        }

        private void ClearClick(object sender, EventArgs e)
        {
            // Only the cursor is reset; old entries stay in the array but ContainsInt and
            // FiringOrderStr no longer see them, and new clicks overwrite them.
            firingIndex = -1;
            EnableButtons();
            txtEditFireOrder.Text = FiringOrderStr(firingElement, firingIndex + 1);
        }

        private void UndoClick(object sender, EventArgs e)
        {
            // Keeps the cursor from going below -1, so Undo on an empty order changes nothing.
            if (firingIndex >= 0)
            {
                firingIndex--;
            }

            EnableButtons();
            txtEditFireOrder.Text = FiringOrderStr(firingElement, firingIndex + 1);
        }

        /// <summary>
        /// Each handler passes its button number minus one, so btnFireN selects zero-based cylinder
        /// N-1.
        /// </summary>
        private void btnFire1_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(0);
        }

        private void btnFire2_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(1);
        }

        private void btnFire4_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(3);
        }

        private void btnFire5_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(4);
        }

        private void btnFire6_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(5);
        }

        private void btnFire3_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(2);
        }

        private void btnFire7_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(6);
        }

        private void btnFire8_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(7);
        }

        private void btnFire9_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(8);
        }

        private void btnFire10_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(9);
        }

        private void btnFire11_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(10);
        }

        private void btnFire12_Click(object sender, EventArgs e)
        {
            btnFireCyl_Click(11);
        }

        private void OKClick(object sender, EventArgs e)
        {
            // Passes only when firingIndex == Length - 1, meaning every slot is filled; with
            // Length 4 and firingIndex 2 the difference is 2, so the order is rejected.
            if (firingElement.Length - firingIndex != 1)
            {
                MessageBox.Show(MelnoZa.Common.Properties.Resources.Message_TooLessCylinders);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts and layout come from the form's resources through ApplyResources. The Cancel
        /// button carries DialogResult.Cancel and is the form's CancelButton, so Escape or Cancel
        /// closes the form without the OK check. ControlBox is false, so the title bar has no close
        /// box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomFiringOrdersForm));
            this.btnFire1 = new Button();
            this.btnFire2 = new Button();
            this.btnFire4 = new Button();
            this.btnFire5 = new Button();
            this.btnFire6 = new Button();
            this.btnFire3 = new Button();
            this.btnFire7 = new Button();
            this.btnFire8 = new Button();
            this.grpFireButtons = new GroupBox();
            this.flowFireButtons = new FlowLayoutPanel();
            this.btnFire9 = new Button();
            this.btnFire10 = new Button();
            this.btnFire11 = new Button();
            this.btnFire12 = new Button();
            this.txtEditFireOrder = new TextBox();
            this.btnUndo = new Button();
            this.btnClear = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.grpFireButtons.SuspendLayout();
            this.flowFireButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnFire1
            // 
            resources.ApplyResources(this.btnFire1, "btnFire1");
            this.btnFire1.Name = "btnFire1";
            this.btnFire1.UseVisualStyleBackColor = true;
            this.btnFire1.Click += new EventHandler(this.btnFire1_Click);
            // 
            // btnFire2
            // 
            resources.ApplyResources(this.btnFire2, "btnFire2");
            this.btnFire2.Name = "btnFire2";
            this.btnFire2.UseVisualStyleBackColor = true;
            this.btnFire2.Click += new EventHandler(this.btnFire2_Click);
            // 
            // btnFire4
            // 
            resources.ApplyResources(this.btnFire4, "btnFire4");
            this.btnFire4.Name = "btnFire4";
            this.btnFire4.UseVisualStyleBackColor = true;
            this.btnFire4.Click += new EventHandler(this.btnFire4_Click);
            // 
            // btnFire5
            // 
            resources.ApplyResources(this.btnFire5, "btnFire5");
            this.btnFire5.Name = "btnFire5";
            this.btnFire5.UseVisualStyleBackColor = true;
            this.btnFire5.Click += new EventHandler(this.btnFire5_Click);
            // 
            // btnFire6
            // 
            resources.ApplyResources(this.btnFire6, "btnFire6");
            this.btnFire6.Name = "btnFire6";
            this.btnFire6.UseVisualStyleBackColor = true;
            this.btnFire6.Click += new EventHandler(this.btnFire6_Click);
            // 
            // btnFire3
            // 
            resources.ApplyResources(this.btnFire3, "btnFire3");
            this.btnFire3.Name = "btnFire3";
            this.btnFire3.UseVisualStyleBackColor = true;
            this.btnFire3.Click += new EventHandler(this.btnFire3_Click);
            // 
            // btnFire7
            // 
            resources.ApplyResources(this.btnFire7, "btnFire7");
            this.btnFire7.Name = "btnFire7";
            this.btnFire7.UseVisualStyleBackColor = true;
            this.btnFire7.Click += new EventHandler(this.btnFire7_Click);
            // 
            // btnFire8
            // 
            resources.ApplyResources(this.btnFire8, "btnFire8");
            this.btnFire8.Name = "btnFire8";
            this.btnFire8.UseVisualStyleBackColor = true;
            this.btnFire8.Click += new EventHandler(this.btnFire8_Click);
            // 
            // grpFireButtons
            // 
            resources.ApplyResources(this.grpFireButtons, "grpFireButtons");
            this.grpFireButtons.Controls.Add(this.flowFireButtons);
            this.grpFireButtons.Name = "grpFireButtons";
            this.grpFireButtons.TabStop = false;
            // 
            // flowFireButtons
            // 
            resources.ApplyResources(this.flowFireButtons, "flowFireButtons");
            this.flowFireButtons.Controls.Add(this.btnFire1);
            this.flowFireButtons.Controls.Add(this.btnFire2);
            this.flowFireButtons.Controls.Add(this.btnFire4);
            this.flowFireButtons.Controls.Add(this.btnFire5);
            this.flowFireButtons.Controls.Add(this.btnFire6);
            this.flowFireButtons.Controls.Add(this.btnFire3);
            this.flowFireButtons.Controls.Add(this.btnFire7);
            this.flowFireButtons.Controls.Add(this.btnFire8);
            this.flowFireButtons.Controls.Add(this.btnFire9);
            this.flowFireButtons.Controls.Add(this.btnFire10);
            this.flowFireButtons.Controls.Add(this.btnFire11);
            this.flowFireButtons.Controls.Add(this.btnFire12);
            this.flowFireButtons.Name = "flowFireButtons";
            // 
            // btnFire9
            // 
            resources.ApplyResources(this.btnFire9, "btnFire9");
            this.btnFire9.Name = "btnFire9";
            this.btnFire9.UseVisualStyleBackColor = true;
            this.btnFire9.Click += new EventHandler(this.btnFire9_Click);
            // 
            // btnFire10
            // 
            resources.ApplyResources(this.btnFire10, "btnFire10");
            this.btnFire10.Name = "btnFire10";
            this.btnFire10.UseVisualStyleBackColor = true;
            this.btnFire10.Click += new EventHandler(this.btnFire10_Click);
            // 
            // btnFire11
            // 
            resources.ApplyResources(this.btnFire11, "btnFire11");
            this.btnFire11.Name = "btnFire11";
            this.btnFire11.UseVisualStyleBackColor = true;
            this.btnFire11.Click += new EventHandler(this.btnFire11_Click);
            // 
            // btnFire12
            // 
            resources.ApplyResources(this.btnFire12, "btnFire12");
            this.btnFire12.Name = "btnFire12";
            this.btnFire12.UseVisualStyleBackColor = true;
            this.btnFire12.Click += new EventHandler(this.btnFire12_Click);
            // 
            // txtEditFireOrder
            // 
            resources.ApplyResources(this.txtEditFireOrder, "txtEditFireOrder");
            this.txtEditFireOrder.BackColor = System.Drawing.SystemColors.Window;
            this.txtEditFireOrder.BorderStyle = BorderStyle.FixedSingle;
            this.txtEditFireOrder.Name = "txtEditFireOrder";
            this.txtEditFireOrder.ReadOnly = true;
            // 
            // btnUndo
            // 
            resources.ApplyResources(this.btnUndo, "btnUndo");
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.UseVisualStyleBackColor = true;
            this.btnUndo.Click += new EventHandler(this.UndoClick);
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.ClearClick);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.OKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // CustomFiringOrdersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnUndo);
            this.Controls.Add(this.txtEditFireOrder);
            this.Controls.Add(this.grpFireButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomFiringOrdersForm";
            this.ShowInTaskbar = false;
            this.grpFireButtons.ResumeLayout(false);
            this.flowFireButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
