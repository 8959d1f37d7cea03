using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds
{
    /// <summary>
    /// Interaction logic for SoundCustomFilePreferenceView.xaml
    /// </summary>
    internal sealed partial class SoundCustomFilePreferenceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundCustomFilePreferenceView"/> class.
        /// </summary>
        public SoundCustomFilePreferenceView()
        {
            // Creates the elements declared in the matching XAML; this control adds no behaviour
            // of its own.
            InitializeComponent();
        }
    }
}
