/*
 * Exposes five values that a parent can set or bind on a control whose layout comes from XAML: a
 * column count, a title, a context-help flag, a help resource id and a collection of toggle item
 * view models. Static fields register each value as a dependency property once per type. The CLR
 * properties only forward to GetValue and SetValue, so bound values and direct code access read
 * the same stored value.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DataSourceToggleControl.xaml
/// </summary>
internal sealed partial class DataSourceToggleControl : UserControl
{
        /// <summary>
        /// The name passed to Register is computed from a lambda selecting the wrapper property.
        /// The default 4 is boxed as an int because WPF rejects a default whose type differs from
        /// the registered type; a boxed long or double 4 would throw when the type is initialized.
        /// </summary>
        private static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(x => x.Columns), typeof(int), typeof(DataSourceToggleControl), new PropertyMetadata((object)4));
        /// <summary>
        /// No metadata is given, so Title reads null until it is set.
        /// </summary>
        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(x => x.Title), typeof(string), typeof(DataSourceToggleControl));
        /// <summary>
        /// With no metadata, IsContextHelpVisible defaults to false.
        /// </summary>
        private static readonly DependencyProperty IsContextHelpVisibleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(x => x.IsContextHelpVisible), typeof(bool), typeof(DataSourceToggleControl));
        private static readonly DependencyProperty ContextHelpTextResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(x => x.ContextHelpTextResourceId), typeof(string), typeof(DataSourceToggleControl));
        /// <summary>
        /// No default is registered, so ToggleItems returns null until a collection is assigned or
        /// bound, and readers must allow for null.
        /// </summary>
        private static readonly DependencyProperty ToggleItemsProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(x => x.ToggleItems), typeof(ObservableCollection<DataSourceToggleItemViewModel>), typeof(DataSourceToggleControl));

        public DataSourceToggleControl()
        {
                // Loads the XAML markup; named elements from the markup exist only after this
                // call.
                this.InitializeComponent();
        }

        public int Columns
        {
                get
                {
                        return (int)this.GetValue(DataSourceToggleControl.ColumnsProperty);
                }
                // Bindings write the dependency property directly and bypass this setter, so logic
                // added to any wrapper here would not run for bound values.
                set
                {
                        this.SetValue(DataSourceToggleControl.ColumnsProperty, (object)value);
                }
        }

        public string Title
        {
                get
                {
                        return (string)this.GetValue(DataSourceToggleControl.TitleProperty);
                }
                set
                {
                        this.SetValue(DataSourceToggleControl.TitleProperty, (object)value);
                }
        }

        public bool IsContextHelpVisible
        {
                get
                {
                        return (bool)this.GetValue(DataSourceToggleControl.IsContextHelpVisibleProperty);
                }
                set
                {
                        this.SetValue(DataSourceToggleControl.IsContextHelpVisibleProperty, (object)value);
                }
        }

        public string ContextHelpTextResourceId
        {
                get
                {
                        return (string)this.GetValue(DataSourceToggleControl.ContextHelpTextResourceIdProperty);
                }
                set
                {
                        this.SetValue(DataSourceToggleControl.ContextHelpTextResourceIdProperty, (object)value);
                }
        }

        public ObservableCollection<DataSourceToggleItemViewModel> ToggleItems
        {
                get
                {
                        return (ObservableCollection<DataSourceToggleItemViewModel>)this.GetValue(DataSourceToggleControl.ToggleItemsProperty);
                }
                set
                {
                        this.SetValue(DataSourceToggleControl.ToggleItemsProperty, (object)value);
                }
        }
}
