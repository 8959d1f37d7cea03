/*
 * Base control for option panels that take a collection of tool-group view models through a
 * bindable SourceItems property. Each time a new collection is assigned, a virtual hook is called
 * so subclasses can rebuild their content.
 */
using Velbebex.MVVM.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRio.Wpf.OptionsPanel
{
    internal class MoreToolsOptionsPanelControl : OptionPanelControl
    {
        /// <summary>
        /// The property name comes from a lambda over SourceItems, so renaming the property keeps
        /// the registration in step. The metadata sends every value change to OnSourceItemsChanged.
        /// </summary>
        public static readonly DependencyProperty SourceItemsProperty = DependencyProperty.Register(
            ((Expression<Func<MoreToolsOptionsPanelControl, object>>)(control => control.SourceItems)).GetPropertyNameFromTypedExpression(),
            typeof(ObservableCollection<MoreToolsGroupViewModel>),
            typeof(MoreToolsOptionsPanelControl),
            new PropertyMetadata(OnSourceItemsChanged));

        /// <summary>
        /// The hook runs only when the new value is a non-null collection of the expected type.
        /// Setting the property to null does not call it.
        /// </summary>
        private static void OnSourceItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MoreToolsOptionsPanelControl mtopc)
            {
                if (e.NewValue is ObservableCollection<MoreToolsGroupViewModel> t)
                {
                    mtopc.OnISourceItemsChanged(t);
                }
            }
        }

        /// <summary>
        /// Empty by default. Subclasses override this to react to the newly assigned collection.
        /// </summary>
        protected virtual void OnISourceItemsChanged(ObservableCollection<MoreToolsGroupViewModel> nv)
        {
        }

        /// <summary>
        /// This wrapper reads and writes through the dependency property, so bindings and the
        /// change callback both work.
        /// </summary>
        public ObservableCollection<MoreToolsGroupViewModel> SourceItems
        {
            get { return (ObservableCollection<MoreToolsGroupViewModel>)GetValue(SourceItemsProperty); }
            set { SetValue(SourceItemsProperty, value); }
        }

        public MoreToolsOptionsPanelControl() : base(false)
        {
        }
    }
}
