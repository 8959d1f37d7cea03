/*
 * A content control whose template holds a button named UpButton, which it links to a bindable
 * UpCommand and UpCommandParameter; the control also exposes a container reference, an automation
 * id for that button and a corner radius. Setting a non-null command, or applying the template,
 * looks up the button in the visual tree, disposes any earlier wrapper and attaches a new
 * ClickCommandBehavior. That behavior gets delegates returning the control's current UpCommand and
 * UpCommandParameter. ReleaseBinding disposes the current wrapper.
 */
#nullable disable

using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

internal sealed class AddGroup : ContentControl
{
	private const string UpButtonName = "UpButton";
	/// <summary>
	/// Links the template's up button to UpCommand; it is replaced on each successful hookup and
	/// disposed by ReleaseBinding.
	/// </summary>
	private ClickCommandBehavior upButtonWrapper;

	public static readonly DependencyProperty ContainerControlProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>((AddGroup x) => x.ContainerControl), typeof(UserControl), typeof(AddGroup));

	public static readonly DependencyProperty UpButtonAutomationIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>((AddGroup x) => x.UpButtonAutomationId), typeof(string), typeof(AddGroup));

	public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>((AddGroup x) => x.UpCommand), typeof(ICommand), typeof(AddGroup), new PropertyMetadata(OnCommandChanged));

	public static readonly DependencyProperty UpCommandParameterProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>((AddGroup x) => x.UpCommandParameter), typeof(object), typeof(AddGroup));

	/// <summary>
	/// Defaults to CornerRadii.CornerRadiusLarge on all four corners when not set.
	/// </summary>
	public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>((AddGroup x) => x.CornerRadius), typeof(CornerRadius), typeof(AddGroup), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusLarge)));

	public UserControl ContainerControl
	{
		get { return (UserControl)GetValue(ContainerControlProperty); }
		set { SetValue(ContainerControlProperty, value); }
	}

	public string UpButtonAutomationId
	{
		get { return (string)GetValue(UpButtonAutomationIdProperty); }
		set { SetValue(UpButtonAutomationIdProperty, value); }
	}

	public ICommand UpCommand
	{
		get { return (ICommand)GetValue(UpCommandProperty); }
		set { SetValue(UpCommandProperty, value); }
	}

	public object UpCommandParameter
	{
		get { return GetValue(UpCommandParameterProperty); }
		set { SetValue(UpCommandParameterProperty, value); }
	}

	public CornerRadius CornerRadius
	{
		get { return (CornerRadius)GetValue(CornerRadiusProperty); }
		set { SetValue(CornerRadiusProperty, value); }
	}

	private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Clearing the command returns here, so an already attached wrapper stays in place.
		if (e.NewValue is null)
		{
			return;
		}

		AddGroup addGroup = (AddGroup)d;
		Button button = VisualTreeQueries.FindDescendantByName<Button>(addGroup, UpButtonName);
		// Before the template is applied the button cannot be found, so hookup waits until
		// OnApplyTemplate runs it again.
		if (button is null)
		{
			return;
		}

		// Disposing the previous wrapper first keeps only one behavior attached to the button when
		// the command changes again.
		addGroup.upButtonWrapper?.Dispose();
		addGroup.upButtonWrapper = new ClickCommandBehavior(button, () => addGroup.UpCommand, () => addGroup.UpCommandParameter);
		addGroup.upButtonWrapper.AttachHandlers();
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		OnCommandChanged(this, new DependencyPropertyChangedEventArgs(UpCommandProperty, null, UpCommand));   // the button exists once the template is applied
	}

	public void ReleaseBinding()
	{
		// The field still holds the disposed wrapper; a later command change or template
		// application creates a new one.
		upButtonWrapper?.Dispose();
	}
}
