using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for SettingsToolbarView.xaml
    /// </summary>
    sealed partial class SettingsToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsToolbarView"/> class.
        /// </summary>
        public SettingsToolbarView()
        {
            // Settings is a field filled in by this XAML load; the label assignment depends on it
            // and must follow.
            InitializeComponent();
            // set the label to a controlled resource id
            Settings.LabelResourceId = "MEA_MORE_TOOLS_SETTINGS_LABEL";
        }
    }
}
