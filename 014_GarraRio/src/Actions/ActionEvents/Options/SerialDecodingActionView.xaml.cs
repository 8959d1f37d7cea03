/*
 * SerialDecodingActionFilterCollectionView code-behind; its constructor only loads the XAML
 * layout, and the class adds no state or logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents.Options
{
    /// <summary>
    ///     Interaction logic for SerialDecodingActionView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingActionFilterCollectionView : UserControl
    {
        public SerialDecodingActionFilterCollectionView()
        {
            this.InitializeComponent();
        }
    }
}
