/*
 * Holds two values as dependency properties on a Freezable, so XAML can bind to them where the
 * normal DataContext cannot be reached. The static constructor registers both properties. Each
 * registered name is taken from a lambda built over the matching getter. The Data0 and Data1
 * accessors read and write through those registrations.
 */
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Helpers;

/// <summary>
///     Freezable helper object that holds two data values, so they can be bound where the normal DataContext is not available.
/// </summary>
internal sealed class FreezableProxy : Freezable
{
	public static readonly DependencyProperty Data0Property;

	public static readonly DependencyProperty Data1Property;

	/// <inheritdoc />
	protected override Freezable CreateInstanceCore()
	{
		// Freezable calls this when it copies the proxy, then fills the new instance's property
		// values itself.
		return new FreezableProxy();
	}

	public object Data0
	{
		get
		{
			return GetValue(Data0Property);
		}
		set
		{
			SetValue(Data0Property, value);
		}
	}

	public object Data1
	{
		get
		{
			return GetValue(Data1Property);
		}
		set
		{
			SetValue(Data1Property, value);
		}
	}

	/// <summary>
	/// Runs before either property field is first used, so both registrations exist before any
	/// instance reads or writes Data0 or Data1.
	/// </summary>
	static FreezableProxy()
	{
		ParameterExpression parameterExpression = Expression.Parameter(typeof(FreezableProxy), StringTable.GetString(53254));
		MemberExpression body = Expression.Property(parameterExpression, typeof(FreezableProxy).GetMethod("get_Data0", Type.EmptyTypes));
		ParameterExpression[] array = new ParameterExpression[ValueTable.GetInt(4)];
		array[ValueTable.GetInt(1)] = parameterExpression;
		// The name comes from the lambda's property, so it follows the getter; registering the
		// same name twice on this type would throw.
		Data0Property = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<FreezableProxy>(Expression.Lambda<Func<FreezableProxy, object>>(body, array)), typeof(object), typeof(FreezableProxy), new PropertyMetadata((PropertyChangedCallback)null));
		ParameterExpression parameterExpression2 = Expression.Parameter(typeof(FreezableProxy), StringTable.GetString(53254));
		MemberExpression body2 = Expression.Property(parameterExpression2, typeof(FreezableProxy).GetMethod("get_Data1", Type.EmptyTypes));
		ParameterExpression[] array2 = new ParameterExpression[ValueTable.GetInt(4)];
		array2[ValueTable.GetInt(1)] = parameterExpression2;
		Data1Property = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<FreezableProxy>(Expression.Lambda<Func<FreezableProxy, object>>(body2, array2)), typeof(object), typeof(FreezableProxy), new PropertyMetadata((PropertyChangedCallback)null));
	}
}
