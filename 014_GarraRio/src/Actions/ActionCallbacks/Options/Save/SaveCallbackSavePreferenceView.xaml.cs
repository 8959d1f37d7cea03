using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Save
{
    /// <summary>
    /// Interaction logic for SaveCallbackSavePreferenceView.xaml
    /// </summary>
    internal sealed partial class SaveCallbackSavePreferenceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveCallbackSavePreferenceView"/> class.
        /// </summary>
        public SaveCallbackSavePreferenceView()
        {
            // Builds the XAML content; its named elements and bindings are unavailable until this
            // call returns.
            InitializeComponent();
        }
    }
}
