using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds
{
    /// <summary>
    /// Interaction logic for SoundPreferenceItemView.xaml
    /// </summary>
    internal sealed partial class SoundPreferenceItemView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundPreferenceItemView"/> class.
        /// </summary>
        public SoundPreferenceItemView()
        {
            // Loads the markup-defined layout; it must stay ahead of any code that touches named
            // elements.
            InitializeComponent();
        }
    }
}
