namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab {
    
    
    /// <summary>
    /// SignalGeneratorEnabledView
    /// </summary>
    internal sealed partial class SignalGeneratorEnabledView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        
        #line 13 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorEnabledView.xaml"
        internal global::System.Windows.Controls.TextBlock SignalGeneratorEnabled;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        private static readonly global::Velbebex.MVVM.Resources.Localizer _localizer = global::Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<global::Velbebex.MVVM.Resources.Localizer>(global::Converters.StringTable.GetString(27799));
        
        /// <summary>
        /// SignalGeneratorEnabledView Constructor
        /// </summary>
        public SignalGeneratorEnabledView() {
            this.InitializeComponent();
            this.SignalGeneratorEnabled.Text = global::Velbebex.MVVM.Resources.LocalizerExtensions.GetString(_localizer, global::Converters.StringTable.GetString(29286));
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
            global::System.Uri resourceLocater = new global::System.Uri(global::Converters.StringTable.GetString(29979), global::System.UriKind.@Relative);
            
            #line 1 "..\..\..\..\..\..\..\UserRetailLibrary\GarraRio\Wpf\SignalGenerator\OptionsPanel\BasicTab\SignalGeneratorEnabledView.xaml"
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
            this.SignalGeneratorEnabled = ((System.Windows.Controls.TextBlock)(target));
            return;
            default:
            this._contentLoaded = true;
            break;
            }
        }
    }
}
