/*
 * A wizard step without help that describes a weight: labels and a weight picture in a table
 * layout, with text coming from the designer resources. After building the layout, the constructor
 * swaps the actual-weight label for a resource string, except under the French UI cultures fr-FR
 * and fr-CA, where the designer text is kept.
 */
using System.ComponentModel;
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Config;
using PropshaftBalancing.Properties;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages
{
    public class WeightDescriptionStep
        : BaseStepNoHelp
    {
        #region Data Members

        private IContainer _components;
        private Label labelTypeH;
        private Label labelDirection;
        private PictureBox pictuerBoxWeight;
        private Label labelActualWeight;
        private  Label labelAngle;
        private TableLayoutPanel mainLayoutPanel;
        private  TableLayoutPanel weightLayoutPanel;
        private Label labelType;

        #endregion

        #region Constructor

        public WeightDescriptionStep()
        {
            InitializeComponent();

            // UpdateText must follow InitializeComponent, because labelActualWeight only exists
            // after it.
            UpdateText();
        }
        #endregion

        #region From base class

        private void UpdateText()
        {
            // The check compares the whole culture name, so other French cultures such as fr-BE
            // still get the replacement text.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "fr-FR"
             || System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "fr-CA")
                return;

            labelActualWeight.Text = Resources.WeightDescriptionStep_Text_14001;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _components?.Dispose();
            }

            // ReSharper disable once MergeConditionalExpression
            base.Dispose(disposing);
        }

        /// <summary>
        /// labelActualWeight sits in row 3 of the main panel, the text UpdateText may later
        /// replace.
        /// </summary>
        private void InitializeComponent()
        {
	        _components = new Container();
	        ComponentResourceManager resources = new(typeof(WeightDescriptionStep));
	        labelType = new Label();
	        labelTypeH = new Label();
	        labelDirection = new Label();
	        pictuerBoxWeight = new PictureBox();
	        labelActualWeight = new Label();
	        labelAngle = new Label();
	        mainLayoutPanel = new TableLayoutPanel();
	        weightLayoutPanel = new TableLayoutPanel();
	        ((ISupportInitialize)pictuerBoxWeight).BeginInit();
	        mainLayoutPanel.SuspendLayout();
	        weightLayoutPanel.SuspendLayout();
	        SuspendLayout();
	        // 
	        // labelType
	        // 
	        resources.ApplyResources(labelType, "labelType");
	        labelType.Name = "labelType";
	        // 
	        // labelTypeH
	        // 
	        resources.ApplyResources(labelTypeH, "labelTypeH");
	        labelTypeH.Name = "labelTypeH";
	        // 
	        // labelDirection
	        // 
	        resources.ApplyResources(labelDirection, "labelDirection");
	        labelDirection.Name = "labelDirection";
	        // 
	        // pictuerBoxWeight
	        // 
	        resources.ApplyResources(pictuerBoxWeight, "pictuerBoxWeight");
	        pictuerBoxWeight.Image = Resources.Weight;
	        pictuerBoxWeight.Name = "pictuerBoxWeight";
	        pictuerBoxWeight.TabStop = false;
	        // 
	        // labelActualWeight
	        // 
	        resources.ApplyResources(labelActualWeight, "labelActualWeight");
	        labelActualWeight.Name = "labelActualWeight";
	        // 
	        // labelAngle
	        // 
	        resources.ApplyResources(labelAngle, "labelAngle");
	        labelAngle.Name = "labelAngle";
	        // 
	        // mainLayoutPanel
	        // 
	        resources.ApplyResources(mainLayoutPanel, "mainLayoutPanel");
	        mainLayoutPanel.Controls.Add(labelType, 0, 0);
	        mainLayoutPanel.Controls.Add(labelActualWeight, 0, 3);
	        mainLayoutPanel.Controls.Add(labelAngle, 0, 4);
	        mainLayoutPanel.Controls.Add(labelTypeH, 0, 1);
	        mainLayoutPanel.Controls.Add(weightLayoutPanel, 0, 2);
	        mainLayoutPanel.Name = "mainLayoutPanel";
	        // 
	        // weightLayoutPanel
	        // 
	        resources.ApplyResources(weightLayoutPanel, "weightLayoutPanel");
	        weightLayoutPanel.Controls.Add(labelDirection, 0, 0);
	        weightLayoutPanel.Controls.Add(pictuerBoxWeight, 1, 0);
	        weightLayoutPanel.Name = "weightLayoutPanel";
	        // 
	        // WeightDescriptionStep
	        // 
	        Name = "WeightDescriptionStep";
	        Controls.Add(mainLayoutPanel);
	        Controls.SetChildIndex(mainLayoutPanel, 0);
	        Controls.SetChildIndex(Description, 0);
	        ((ISupportInitialize)pictuerBoxWeight).EndInit();
	        mainLayoutPanel.ResumeLayout(false);
	        weightLayoutPanel.ResumeLayout(false);
	        ResumeLayout(false);
        }
        #endregion
    }
}
