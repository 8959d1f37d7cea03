/*
 * Shows contextual help in a WPF popup that can also offer a link. The static constructor
 * registers the three dependency properties before any instance exists. Assigning a non-empty
 * HyperlinkId through its setter turns IsHyperlinkVisible on, and following the link opens
 * HyperlinkId through the shell and closes the popup.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

// <summary>
//  Popup control for contextual help
// </summary>
internal sealed partial class ContextHelpPopup : Popup
{
    /// <summary>
    /// Each field is assigned once in the static constructor, which takes the registered names from
    /// lambda expressions so that they stay in step with the property names.
    /// </summary>
    public static DependencyProperty HelpIdProperty;
    public static DependencyProperty HyperlinkProperty;
    public static DependencyProperty HyperlinkVisibleProperty;

    public ContextHelpPopup()
    {
        InitializeComponent();
    }

    public string HelpId
    {
        get { return (string)GetValue(HelpIdProperty); }
        set { SetValue(HelpIdProperty, value); }
    }

    public string HyperlinkId
    {
        get { return (string)GetValue(HyperlinkProperty); }
        set
        {
            SetValue(HyperlinkProperty, value);

            // Only assignments through this setter turn the link on. An empty string leaves
            // IsHyperlinkVisible as it was, and nothing here sets it back to false.
            if (value != string.Empty)
            {
                IsHyperlinkVisible = true;
            }
        }
    }

    public string LinkMessage => StringTable.GetString(58188);

    public bool IsHyperlinkVisible
    {
        get { return (bool)GetValue(HyperlinkVisibleProperty); }
        set { SetValue(HyperlinkVisibleProperty, value); }
    }

    private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // Opens HyperlinkId rather than the Uri carried by the event; UseShellExecute lets the
        // shell choose the program that opens it.
        Process.Start(new ProcessStartInfo(HyperlinkId) { UseShellExecute = true });

        IsOpen = false;
    }

    static ContextHelpPopup()
    {
        HelpIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(viewModel => viewModel.HelpId),
            typeof(string),
            typeof(ContextHelpPopup),
            new PropertyMetadata(StringTable.GetString(58268)));

        HyperlinkProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(viewModel => viewModel.HyperlinkId),
            typeof(string),
            typeof(ContextHelpPopup),
            new PropertyMetadata(string.Empty));

        HyperlinkVisibleProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(viewModel => viewModel.IsHyperlinkVisible),
            typeof(bool),
            typeof(ContextHelpPopup),
            new PropertyMetadata(false));
    }
}
