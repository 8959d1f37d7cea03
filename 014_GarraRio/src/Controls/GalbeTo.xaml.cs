/*
 * A button that opens the string in URI through the operating system's shell when clicked, and
 * exposes URI and AutomationId as dependency properties so markup can bind them.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;
internal sealed partial class GalbeTo : Button
{
    public static readonly DependencyProperty AutomationIdProperty =
        DependencyProperty.Register(nameof(AutomationId), typeof(string), typeof(GalbeTo));

    public string AutomationId
    {
        get => (string)GetValue(AutomationIdProperty);
        set => SetValue(AutomationIdProperty, value);
    }

    public static readonly DependencyProperty URIProperty =
        DependencyProperty.Register(nameof(URI), typeof(string), typeof(GalbeTo));

    public string URI
    {
        get => (string)GetValue(URIProperty);
        set => SetValue(URIProperty, value);
    }
    public GalbeTo()
    {
        InitializeComponent();
    }

    /// <summary>
    /// UseShellExecute lets the shell pick the handler for URI, such as the default browser for a
    /// web address; marking the event handled stops it from bubbling further.
    /// </summary>
    private void GoToURI_Click(object sender, RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo(URI) { UseShellExecute = true });
        e.Handled = true;
    }
}
