namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab {
    
    
    /// <summary>
    /// SignalGeneratorTyphoonFilterEnabledView
    /// </summary>
    internal sealed partial class SignalGeneratorTyphoonFilterEnabledView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        /// <summary>
        /// SignalGeneratorTyphoonFilterEnabledView Constructor
        /// </summary>
        public SignalGeneratorTyphoonFilterEnabledView() {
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
            global::System.Uri resourceLocater = new global::System.Uri(global::Converters.StringTable.GetString(27906), global::System.UriKind.@Relative);
            
            #line 1 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorTyphoonFilterEnabledView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
