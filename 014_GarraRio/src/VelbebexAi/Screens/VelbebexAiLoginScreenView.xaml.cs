/*
 * Code-behind for a login screen view with no logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Screens;

/// <summary>
/// Interaction logic for VelbebexAiLoginScreenView.xaml
/// </summary>
internal sealed partial class VelbebexAiLoginScreenView : UserControl
{
    public VelbebexAiLoginScreenView()
    {
        // Loads and connects the XAML-defined content.
        this.InitializeComponent();
    }
}
