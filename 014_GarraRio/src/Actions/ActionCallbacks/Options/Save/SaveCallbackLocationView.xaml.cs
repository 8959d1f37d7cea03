using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Save
{
    /// <summary>
    /// Interaction logic for SaveCallbackLocationView.xaml
    /// </summary>
    internal sealed partial class SaveCallbackLocationView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveCallbackLocationView"/> class.
        /// </summary>
        public SaveCallbackLocationView()
        {
            // Loads the layout from SaveCallbackLocationView.xaml; must run before any named
            // element is accessed.
            InitializeComponent();
        }
    }
}
