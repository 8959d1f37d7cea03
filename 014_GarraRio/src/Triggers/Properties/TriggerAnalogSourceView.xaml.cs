namespace GarraRio.Wpf.Triggers.Properties {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// TriggerAnalogSourceView
    /// </summary>
    internal sealed partial class TriggerAnalogSourceView : System.Windows.Controls.UserControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerAnalogSourceView"/> class.
        /// </summary>
        public TriggerAnalogSourceView() {
            // Loads the paired XAML markup. Elements named in that markup stay null until this
            // call has run.
            this.InitializeComponent();
        }
    }
}
