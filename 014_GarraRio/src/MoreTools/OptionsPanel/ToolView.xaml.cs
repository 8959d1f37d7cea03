using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>
///     Interaction logic for ToolView
/// </summary>
internal sealed partial class ToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ToolView" /> class.
    /// </summary>
    public ToolView() => InitializeComponent();

    /// <summary>
    ///     Gets or sets the Command.
    /// </summary>
    /// <value>The Command.</value>
    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        // XAML and bindings set CommandProperty directly and skip this setter, so forwarding to
        // ToolButton must stay in CommandChanged.
        set => SetValue(CommandProperty, value);
    }
    /// <summary>
    ///     Gets or sets the Icon resource identifier.
    /// </summary>
    /// <value>The Icon resource identifier.</value>
    public string? IconResourceId
    {
        get => (string?)GetValue(IconResourceIdProperty);
        set => SetValue(IconResourceIdProperty, value);
    }
    /// <summary>
    ///     Gets or sets the Label resource identifier.
    /// </summary>
    /// <value>The Label resource identifier.</value>
    public string? LabelResourceId
    {
        get => (string?)GetValue(LabelResourceIdProperty);
        set => SetValue(LabelResourceIdProperty, value);
    }
    /// <summary>
    ///     Gets or sets the Beta icon visible.
    /// </summary>
    /// <value>The Beta icon visible.</value>
    public Visibility BetaIconVisible
    {
        // No change callback is registered, so unlike the other three properties this value is not
        // copied onto ToolButton in this class.
        get => (Visibility)GetValue(BetaIconVisibleProperty);
        // The default is Hidden rather than Collapsed, so the beta icon still takes up layout
        // space when not shown.
        set => SetValue(BetaIconVisibleProperty, value);
    }
    /// <summary>
    ///     The command property
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.Command),
            typeof(ICommand),
            typeof(ToolView),
            new FrameworkPropertyMetadata(CommandChanged));
    /// <summary>
    ///     The icon resource identifier property
    /// </summary>
    public static readonly DependencyProperty IconResourceIdProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.IconResourceId),
            typeof(string),
            typeof(ToolView),
            new FrameworkPropertyMetadata(IconResourceChanged));
    /// <summary>
    ///     The label resource property
    /// </summary>
    public static readonly DependencyProperty LabelResourceIdProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(
                view => view.LabelResourceId),
            typeof(string),
            typeof(ToolView),
            new FrameworkPropertyMetadata(LabelResourceIdChanged));
    /// <summary>
    ///     The beta icon property
    /// </summary>
    public static readonly DependencyProperty BetaIconVisibleProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(
                view => view.BetaIconVisible),
            typeof(Visibility),
            typeof(ToolView),
            new FrameworkPropertyMetadata(Visibility.Hidden));

    /// <summary>
    ///     Commands the changed.
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
    private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Runs only when the value actually changes, never for the default, so until Command is
        // set the inner ToolButton keeps its own value.
        if (d is ToolView view)
        {
            // Reading the property here gives the same value as e.NewValue, since the new value is
            // already stored when this callback runs.
            view.ToolButton.Command = view.Command;
        }
    }
    /// <summary>
    ///     Icons the resource changed.
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
    private static void IconResourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only ToolView registers this callback, so the check only gives typed access to the view.
        if (d is ToolView view)
        {
            view.ToolButton.IconResourceId = view.IconResourceId;
        }
    }
    /// <summary>
    ///     Labels the resource identifier changed.
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
    private static void LabelResourceIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ToolView view)
        {
            // A null identifier is passed on to ToolButton as it is.
            view.ToolButton.LabelResourceId = view.LabelResourceId;
        }
    }
}
