namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab {
    
    
    /// <summary>
    /// SignalGeneratorSweepTypeView
    /// </summary>
    internal sealed partial class SignalGeneratorSweepTypeView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        /// <summary>
        /// SignalGeneratorSweepTypeView Constructor
        /// </summary>
        public SignalGeneratorSweepTypeView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri(global::Converters.StringTable.GetString(28854), global::System.UriKind.@Relative);
            
            #line 1 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\SweepTab\SignalGeneratorSweepTypeView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
