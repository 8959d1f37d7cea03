// ShortcutsItemView and ShortcutsCategoryView: registered by AppBootstrap.RegisterViews, absent from the
// first commit; written plainly.
using System.Windows.Controls;

namespace GarraRio.Wpf.Settings.Shortcuts
{
    internal sealed partial class ShortcutsItemView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML.
        /// </summary>
        public ShortcutsItemView()
        {
            InitializeComponent();
        }
    }

    internal sealed partial class ShortcutsCategoryView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML.
        /// </summary>
        public ShortcutsCategoryView()
        {
            InitializeComponent();
        }
    }
}
