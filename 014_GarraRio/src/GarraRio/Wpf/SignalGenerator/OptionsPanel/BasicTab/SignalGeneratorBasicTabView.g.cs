namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab {
    
    
    /// <summary>
    /// SignalGeneratorBasicTabView
    /// </summary>
    internal sealed partial class SignalGeneratorBasicTabView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        
        #line 43 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorBasicTabView.xaml"
        internal global::GarraRio.Wpf.Controls.Buttons.ThemedToolTipButton ResEnhanceToolTipButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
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
            global::System.Uri resourceLocater = new global::System.Uri(global::Converters.StringTable.GetString(28164), global::System.UriKind.@Relative);
            
            #line 1 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorBasicTabView.xaml"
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
            switch (connectionId)
            {
            case 1:
            
            #line 26 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorBasicTabView.xaml"
            ((SignalGeneratorBasicTabView)(target)).DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
            
            #line default
            #line hidden
            return;
            case 2:
            this.ResEnhanceToolTipButton = ((GarraRio.Wpf.Controls.Buttons.ThemedToolTipButton)(target));
            return;
            default:
            this._contentLoaded = true;
            break;
            }
        }
    }
}
