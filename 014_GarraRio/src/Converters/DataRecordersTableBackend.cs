/*
 * Links table column descriptors to a data-grid table backend. BackendColumnAdapter reads a
 * column's sort flag once and subscribes to its enabled descriptor, turning each EnabledChanged
 * event into a PropertyChanged notification until Dispose unsubscribes. GridColumnBinder carries a
 * grid, a cell binding, a lookup converter and an alignment callback until Dispose clears them.
 * BackendColumnStore creates the DataGridTableBackend instances its base store asks for.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls.Table;

namespace Converters;

internal sealed class BackendColumnAdapter : ITableBackendColumn, IDisposable, INotifyPropertyChanged
{
	/// <summary>
	/// Name raised in PropertyChanged when the enabled state changes. The static constructor
	/// derives it from an expression over ITableBackendColumn.IsEnabled.
	/// </summary>
	private static readonly string hasData;
	private readonly IColumnEnabledDescriptor enabledDescriptor;
	private readonly bool canSort;

	public bool IsEnabled => enabledDescriptor.IsEnabled;

	public bool CanSort => canSort;

	public event PropertyChangedEventHandler PropertyChanged;

	public BackendColumnAdapter(ITableColumn baseColumn)
	{
		enabledDescriptor = baseColumn.EnabledDescriptor;
		enabledDescriptor.EnabledChanged += OnEnabledChanged;
		// Read only once here, so later changes to the column's sort flag do not show up in
		// CanSort.
		canSort = baseColumn.CanUserSort;
	}

	/// <summary>
	/// The argument is not used. Listeners read IsEnabled again, and it forwards to the descriptor.
	/// </summary>
	public void OnEnabledChanged(bool isEnabled)
	{
		RaisePropertyChanged(hasData);
	}

	private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public void Dispose()
	{
		if ((object)enabledDescriptor != null)
		{
			// Detaching the handler stops the descriptor from calling back into this adapter and
			// from keeping it reachable.
			enabledDescriptor.EnabledChanged -= OnEnabledChanged;
		}
	}

	static BackendColumnAdapter()
	{
		ParameterExpression parameterExpression = Expression.Parameter(typeof(ITableBackendColumn), "dataRecordersColumn");
		// IsEnabled is bool, so Convert boxes it. A bare bool body would not match the object
		// return type of the lambda.
		Expression body = Expression.Convert(Expression.Property(parameterExpression, typeof(ITableBackendColumn).GetMethod("get_IsEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null)), typeof(object));
		ParameterExpression[] parameters = new ParameterExpression[1] { parameterExpression };
		hasData = ExpressionExtensions.GetPropertyNameFromTypedExpression<ITableBackendColumn>(Expression.Lambda<Func<ITableBackendColumn, object>>(body, parameters));
	}
}
internal sealed class GridColumnBinder : IDisposable
{
	private DataGrid dataGrid;

	private Binding cellDataBinding;

	private ILookupConverter lookupConvertor;

	private Action<TextAlignment[]> textAlignmentAction;

	internal DataGrid Grid
	{
		get
		{
			return dataGrid;
		}
		private set
		{
			dataGrid = value;
		}
	}

	internal Binding ValueBinding
	{
		get
		{
			return cellDataBinding;
		}
		private set
		{
			cellDataBinding = value;
		}
	}

	internal ILookupConverter LookupConverter
	{
		get
		{
			return lookupConvertor;
		}
		private set
		{
			lookupConvertor = value;
		}
	}

	internal Action<TextAlignment[]> AlignmentCallback
	{
		get
		{
			return textAlignmentAction;
		}
		private set
		{
			textAlignmentAction = value;
		}
	}

	public GridColumnBinder(DataGrid dataGrid, Binding cellDataBinding, ILookupConverter lookupConvertor, Action<TextAlignment[]> textAlignmentAction)
	{
		Grid = dataGrid;
		ValueBinding = cellDataBinding;
		LookupConverter = lookupConvertor;
		AlignmentCallback = textAlignmentAction;
	}

	/// <summary>
	/// Only drops the references. The grid, binding and converter are not disposed here.
	/// </summary>
	public void Dispose()
	{
		Grid = null;
		ValueBinding = null;
		LookupConverter = null;
		AlignmentCallback = null;
	}
}
internal sealed class BackendColumnStore : TableBackendStore<DataGridTableBackend>
{
	/// <summary>
	/// Each call builds a new backend tied to the given control id.
	/// </summary>
	protected override DataGridTableBackend CreateTableBackend(Guid controlId)
	{
		return new DataGridTableBackend(controlId);
	}
}
