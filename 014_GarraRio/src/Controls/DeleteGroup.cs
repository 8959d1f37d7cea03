/*
 * A WPF content control that connects a button named "DeleteButton" in its template to a delete
 * command supplied through dependency properties. Each time the template is applied, and each time
 * the control loads, it searches its visual descendants for that button. It first disposes any
 * earlier ClickCommandBehavior, then creates a new one that reads DeleteCommand and
 * DeleteCommandParameter through delegates. Unloading disposes whichever behavior is current. The
 * other dependency properties (container, automation id, corner radius, image and button sizes,
 * selection) are only stored by this code.
 */
using System;
using Converters;
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;


namespace GarraRio.Wpf.Controls;

/// <summary>
/// A button designed to trigger the deletion of some component.
/// </summary>
internal sealed class DeleteGroup : ContentControl
{
    /// <summary>
    /// The applied template has to contain a Button with this name, because
    /// AttachDeleteButtonHandler looks the button up by this string.
    /// </summary>
    private const string DeleteButtonName = "DeleteButton";

    /// <summary>
    /// Holds the single behavior currently attached to the delete button. Each attach replaces it,
    /// and each unload disposes it.
    /// </summary>
    private ClickCommandBehavior _deleteButtonStackPanelClickHandler;

    #region Delegate Properties

    public static readonly DependencyProperty ContainerControlProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ContainerControl),
        typeof(UserControl), typeof(DeleteGroup));

    public UserControl ContainerControl
    {
        get { return (UserControl)GetValue(ContainerControlProperty); }
        set { SetValue(ContainerControlProperty, value); }
    }

    public static readonly DependencyProperty DeleteButtonAutomationIdProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteButtonAutomationId),
        typeof(string), typeof(DeleteGroup));

    public string DeleteButtonAutomationId
    {
        get { return (string)GetValue(DeleteButtonAutomationIdProperty); }
        set { SetValue(DeleteButtonAutomationIdProperty, value); }
    }

    public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteCommand),
        typeof(ICommand), typeof(DeleteGroup));

    public ICommand DeleteCommand
    {
        get { return (ICommand)GetValue(DeleteCommandProperty); }
        set { SetValue(DeleteCommandProperty, value); }
    }

    public static readonly DependencyProperty DeleteCommandParameterProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteCommandParameter),
        typeof(object), typeof(DeleteGroup));

    public object DeleteCommandParameter
    {
        get { return GetValue(DeleteCommandParameterProperty); }
        set { SetValue(DeleteCommandParameterProperty, value); }
    }

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.CornerRadius),
        typeof(CornerRadius), typeof(DeleteGroup), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusLarge)));

    /// <summary>
    /// Default corner radius is <see cref="CornerRadii.CornerRadiusLarge"/>.
    /// </summary>
    public CornerRadius CornerRadius
    {
        get { return (CornerRadius)GetValue(CornerRadiusProperty); }
        set { SetValue(CornerRadiusProperty, value); }
    }

    public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ImageHeight),
        typeof(double), typeof(DeleteGroup), new UIPropertyMetadata((double)32));

    public double ImageHeight
    {
        get { return (double)GetValue(ImageHeightProperty); }
        set { SetValue(ImageHeightProperty, value); }
    }

    public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ImageWidth),
        typeof(double), typeof(DeleteGroup), new UIPropertyMetadata((double)32));

    public double ImageWidth
    {
        get { return (double)GetValue(ImageWidthProperty); }
        set { SetValue(ImageWidthProperty, value); }
    }

    /// <summary>
    /// Defaults to 34. Unlike the other properties, its name is registered with nameof.
    /// </summary>
    public static readonly DependencyProperty DeleteButtonWidthProperty = DependencyProperty.Register(
        nameof(DeleteButtonWidth),
        typeof(double), typeof(DeleteGroup), new UIPropertyMetadata((double)34));

    public double DeleteButtonWidth
    {
        get { return (double)GetValue(DeleteButtonWidthProperty); }
        set { SetValue(DeleteButtonWidthProperty, value); }
    }

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.IsSelected),
        typeof(bool), typeof(DeleteGroup), new UIPropertyMetadata((bool)false));

    public bool IsSelected
    {
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }
    #endregion

    #region Code
    public override void OnApplyTemplate()
    {
        // Attaching here binds the button as soon as the template parts exist, without waiting for
        // Loaded.
        AttachDeleteButtonHandler();
        // The lambda reads the field when the control unloads, so it disposes whichever behavior
        // is current then, not necessarily the one created just above.
        Unloaded += (_, _) => _deleteButtonStackPanelClickHandler?.Dispose();
        // Removing the handler before adding it keeps one Loaded subscription, even if the
        // template is applied more than once.
        Loaded -= OnDeleteGroupLoaded;
        Loaded += OnDeleteGroupLoaded;
    }

    /// <summary>
    /// After an unload has disposed the behavior, loading again attaches a fresh one to the button.
    /// </summary>
    private void OnDeleteGroupLoaded(object sender, RoutedEventArgs e) => AttachDeleteButtonHandler();

    private void AttachDeleteButtonHandler()
    {
        // The previous behavior is released before the field is overwritten, so two behaviors
        // never stay attached at once.
        _deleteButtonStackPanelClickHandler?.Dispose();

        var deleteButton = VisualTreeQueries.FindDescendantByName<Button>(this, DeleteButtonName);

        // The getters let the behavior read the current DeleteCommand and DeleteCommandParameter
        // later, instead of values fixed at attach time.
        _deleteButtonStackPanelClickHandler = new(deleteButton, () => DeleteCommand, () => DeleteCommandParameter);
        _deleteButtonStackPanelClickHandler?.AttachHandlers();
    }
    #endregion
}
