/*
 * Column header control whose label follows the HeaderText dependency property. The static
 * constructor registers the property with a change callback, and the callback copies each new
 * string into the header's text block.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Expression = System.Linq.Expressions.Expression;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Table;

internal sealed partial class TableColumnHeader : UserControl
{
	public static readonly DependencyProperty HeaderTextProperty;

	public string HeaderText
	{
		get
		{
			return (string)GetValue(TableColumnHeader.HeaderTextProperty);
		}
		set
		{
			SetValue(TableColumnHeader.HeaderTextProperty, value);
		}
	}

	private static void HeaderTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		TableColumnHeader tableColumnHeader;
		if ((object)(tableColumnHeader = d as TableColumnHeader) != null)
		{
			// A null or non-string value is ignored, so setting HeaderText to null leaves the last
			// shown text in place.
			if (e.NewValue is string text)
			{
				tableColumnHeader.HeaderTextBlock.Text = text;
			}
		}
	}

	public TableColumnHeader()
	{
		InitializeComponent();
	}

	static TableColumnHeader()
	{
		ParameterExpression parameterExpression = Expression.Parameter(typeof(TableColumnHeader), "tableColumnHeader");
		// The getter returns string, a reference type, so the body needs no conversion to fit the
		// object-returning lambda below.
		MemberExpression body = Expression.Property(parameterExpression, typeof(TableColumnHeader).GetMethod("get_HeaderText"));
		ParameterExpression[] parameters = new ParameterExpression[1] { parameterExpression };
		TableColumnHeader.HeaderTextProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<TableColumnHeader>(Expression.Lambda<Func<TableColumnHeader, object>>(body, parameters)), typeof(string), typeof(TableColumnHeader), new PropertyMetadata(TableColumnHeader.HeaderTextPropertyChanged));
	}
}
