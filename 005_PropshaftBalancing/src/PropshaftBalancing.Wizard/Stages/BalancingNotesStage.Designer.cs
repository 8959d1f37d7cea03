using System.ComponentModel;

namespace PropshaftBalancing.Wizard.Stages
{
    public partial class BalancingNotesStage
    {
        private IContainer components;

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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.SuspendLayout();            
            // 
            // BalancingNotesStage
            // 
            this.Name = "BalancingNotesStage";
            this.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
