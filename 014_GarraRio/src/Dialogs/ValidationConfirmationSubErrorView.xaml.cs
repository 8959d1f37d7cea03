// ReSharper disable once RedundantUsingDirective
using System.Windows.Controls;

// ReSharper disable once StandardHeader
// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Dialogs;

// ReSharper disable once RedundantExtendsListEntry
internal sealed partial class ValidationConfirmationSubErrorView : UserControl
{
    /// <summary>
    /// All content comes from the XAML loaded by InitializeComponent, with no code-behind logic.
    /// </summary>
    public ValidationConfirmationSubErrorView()
    {
        InitializeComponent();
    }
}
