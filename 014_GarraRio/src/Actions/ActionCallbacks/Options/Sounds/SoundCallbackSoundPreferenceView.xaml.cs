using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds
{
    /// <summary>
    /// Interaction logic for SoundCallbackSoundPreferenceView.xaml
    /// </summary>
    internal sealed partial class SoundCallbackSoundPreferenceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundCallbackSoundPreferenceView"/> class.
        /// </summary>
        public SoundCallbackSoundPreferenceView()
        {
            // Loads SoundCallbackSoundPreferenceView.xaml; all visual content of this view comes
            // from that markup.
            InitializeComponent();
        }
    }
}
