/*
 * Code-behind for a toolbar button user control. It registers five dependency properties: an
 * image, tooltip text, an automation id, an enabled flag and a command. Each is exposed through a
 * CLR wrapper that only calls GetValue or SetValue, so the values live in the WPF property system
 * and can come from XAML, styles or bindings. The constructor only loads the markup.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Interaction logic for ToolbarImageButtonView.xaml
/// </summary>
internal sealed partial class ToolbarImageButtonView : UserControl
{
    #region Public Dependency Properties

    /// <summary>
    /// Registered without metadata, so the default is null for the reference-typed properties and
    /// false for Enabled. The registered name is computed from a lambda over the wrapper property,
    /// so renaming the wrapper also renames the registration.
    /// </summary>
    public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(view => view.ImageSource),
        typeof(object),
        typeof(ToolbarImageButtonView)
    );

    /// <summary>
    /// The field is called TooltipProperty, but its registered name comes from the TooltipText
    /// wrapper, so XAML and bindings must use TooltipText.
    /// </summary>
    public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(view => view.TooltipText),
        typeof(string),
        typeof(ToolbarImageButtonView)
    );

    public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(view => view.AutomationId),
        typeof(string),
        typeof(ToolbarImageButtonView)
    );

    public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(view => view.Enabled),
        typeof(bool),
        typeof(ToolbarImageButtonView)
    );

    public static readonly DependencyProperty ActionCommandProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(view => view.ActionCommand),
        typeof(ICommand),
        typeof(ToolbarImageButtonView)
    );

    #endregion Public Dependency Properties

    public object ImageSource
    {
        get => GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    public string TooltipText
    {
        get => (string)GetValue(TooltipProperty);
        set => SetValue(TooltipProperty, value);
    }

    public string AutomationId
    {
        get => (string)GetValue(AutomationIdProperty);
        set => SetValue(AutomationIdProperty, value);
    }

    public bool Enabled
    {
        // The cast cannot fail on an unset value because a bool registered without metadata
        // defaults to false.
        get => (bool)GetValue(EnabledProperty);
        set => SetValue(EnabledProperty, value);
    }

    public ICommand ActionCommand
    {
        get => (ICommand)GetValue(ActionCommandProperty);
        set => SetValue(ActionCommandProperty, value);
    }

    public ToolbarImageButtonView()
    {
        InitializeComponent();
    }
}
