using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks
{
    /// <summary>
    /// Interaction logic for ActionRemoveCallbackView.xaml
    /// </summary>
    internal sealed partial class ActionRemoveCallbackView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionRemoveCallbackView"/> class.
        /// </summary>
        public ActionRemoveCallbackView()
        {
            // Builds the content defined in ActionRemoveCallbackView.xaml; named elements exist
            // only after this call.
            InitializeComponent();
        }
    }
}
