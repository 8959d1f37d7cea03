/*
 * Abstract base for controls that show a wrapping set of buttons inside an ItemsControl found in
 * their own visual tree. Subclasses rebuild that set in RefreshItems, using ClearChildren and
 * AddChild, which keep ChildrenCount equal to the number of items added. RefreshItems runs when
 * Columns changes, when ItemsSource is replaced and when the bound collection raises
 * CollectionChanged. A shared SuspendFlag, set while an IsInitialized change reports a null old
 * value, turns refresh, child edits, rendering and layout into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Base;

namespace GarraRio.Wpf.Controls.MultiState
{
    internal abstract class WrappingMultiStateControl : UserControl, IWrappingMultiStateControl
    {
        #region Dependency Properties
        /// <summary>
        /// The default column count comes from ValueTable. A change rebuilds the items and their
        /// button bindings, unless the control is suspended.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<WrappingMultiStateControl>(x => x.Columns), typeof(int), typeof(WrappingMultiStateControl), new PropertyMetadata(ValueTable.GetInt(5), OnColumnsPropertyChanged));

        private static void OnColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WrappingMultiStateControl control)
            {
                if (!control.SuspendFlag)
                {
                    control.RefreshItems(true);
                }
            }
        }

        /// <summary>
        /// Counts items added since the last ClearChildren. It is not derived from the
        /// ItemsControl, so items added to it by other means are not counted.
        /// </summary>
        public static readonly DependencyProperty ChildrenCountProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<WrappingMultiStateControl>(x => x.ChildrenCount), typeof(int), typeof(WrappingMultiStateControl), new PropertyMetadata(0));

        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<WrappingMultiStateControl>(x => x.ButtonHeight), typeof(double), typeof(WrappingMultiStateControl), new PropertyMetadata(ValueTable.GetDouble(67)));
        #endregion

        #region Properties
        public bool IsSuspended
        {
            get { return SuspendFlag; }
        }

        public int Columns
        {
            get
            {
                return (int)GetValue(ColumnsProperty);
            }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        public int ChildrenCount
        {
            get { return (int)GetValue(ChildrenCountProperty); }
            set { SetValue(ChildrenCountProperty, value); }
        }

        public double ButtonHeight
        {
            get
            {
                return (double)GetValue(ButtonHeightProperty);
            }
            set
            {
                SetValue(ButtonHeightProperty, value);
            }
        }
        #endregion
        #region Various

        /// <summary>
        /// True while initialisation is suspended. While it is set, every refresh, child edit,
        /// render and layout override below returns early or returns fixed sizes.
        /// </summary>
        protected bool SuspendFlag;
        /// <summary>
        /// Holds the dispatcher lock taken when suspension starts, so it can be released once
        /// suspension ends.
        /// </summary>
        protected DispatcherProcessingDisabled ProcessingDisabler;
        /// <summary>
        /// Size reported from MeasureOverride while suspended, in place of a real measure.
        /// </summary>
        protected Size DefaultSize = new Size(ValueTable.GetDouble(9), ValueTable.GetDouble(25));
        /// <summary>
        /// Implementations rebuild the children. The flag says whether button bindings should be
        /// set up again as well.
        /// </summary>
        public abstract void RefreshItems(bool updateButtonBindings = true);


        #endregion

        #region Events
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<WrappingMultiStateControl>(x => x.ItemsSource), typeof(INotifyCollectionChanged), typeof(WrappingMultiStateControl), new PropertyMetadata(null, ItemsSourceChanged));

        public INotifyCollectionChanged ItemsSource
        {
            get
            {
                return (INotifyCollectionChanged)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, then
        /// rebuilds. While suspended it returns first, so neither collection's subscription
        /// changes. A null new value only unsubscribes and refreshes.
        /// </summary>
        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is WrappingMultiStateControl control)) return;
            if (control.IsSuspended) return;

            if (e.OldValue is INotifyCollectionChanged oldValue)
            {
                oldValue.CollectionChanged -= control.OnItemsSourceChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newValue)
            {
                newValue.CollectionChanged += control.OnItemsSourceChanged;
            }

            control.RefreshItems();
        }

        private void OnItemsSourceChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (SuspendFlag) return;

            RefreshItems(true);
        }

        #endregion

        #region Actions

        protected override void OnRender(DrawingContext dc)
        {
            if (SuspendFlag) return;
            base.OnRender(dc);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (SuspendFlag) return;

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected void ClearChildren()
        {
            if (SuspendFlag) return;

            // Every item's bindings are cleared before removal, so the removed buttons stop
            // listening to their view models. If no ItemsControl is found, nothing is cleared and
            // ChildrenCount keeps its value.
            if (VisualTreeQueries.FindDescendant<ItemsControl>(this) is not ItemsControl stackPanel) return;

            foreach (var obj in stackPanel.Items.Cast<DependencyObject>())
            {
                BindingOperations.ClearAllBindings(obj);
            }

            stackPanel.Items.Clear();
            ChildrenCount = 0;
        }

        protected void AddChild(UIElement elem)
        {
            if (SuspendFlag) return;

            VisualTreeQueries.FindDescendant<ItemsControl>(this).Items.Add(elem);
            // Each add raises a change of ChildrenCount. For example, three adds after a clear
            // move it through 1, 2 and 3.
            ChildrenCount++;
        }

        /// <summary>
        /// Logs a warning and adds nothing when the sequence is null or no ItemsControl is in the
        /// tree. Otherwise it adds each element in order and counts each one.
        /// </summary>
        protected void AddChild(IEnumerable<UIElement> elements)
        {
            if (SuspendFlag) return;

            if (elements == null)
            {
                Velbebex.Common.Types.Tracer.ReactiveTracer.WriteLine(System.Diagnostics.TraceLevel.Warning, $"Unable to add Children to ItemsControl - Value is null!");
                return;
            }

            if (VisualTreeQueries.FindDescendant<ItemsControl>(this) is not ItemsControl stackPanel)
            {
                Velbebex.Common.Types.Tracer.ReactiveTracer.WriteLine(System.Diagnostics.TraceLevel.Warning, $"Unable to add Children to stackpanel - stackPanel is null");
                return;
            }

            foreach (var elem in elements)
            {
                stackPanel.Items.Add(elem);
                ChildrenCount++;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (!SuspendFlag)
            {
                return base.MeasureOverride(availableSize);
            }

            return DefaultSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (!SuspendFlag)
            {
                return base.ArrangeOverride(arrangeSize);
            }

            // While suspended, the control accepts whatever size it is given and arranges no
            // children.
            return arrangeSize;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Only a change of the property named IsInitialized is handled here. A null old value
        /// starts suspension and disables dispatcher processing before the base handler runs, so
        /// queued work cannot run in the middle. Any other old value clears the flag, releases the
        /// lock and forces a re-render.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name.Equals(nameof(IsInitialized)))
            {
                SuspendFlag = e.OldValue == null;

                if (SuspendFlag)
                {
                    ProcessingDisabler = Dispatcher.CurrentDispatcher.DisableProcessing();
                }
                base.OnPropertyChanged(e);

                if (SuspendFlag) return;
                ProcessingDisabler.Dispose();
                InvalidateVisual();
            }
            else
            {
                base.OnPropertyChanged(e);
            }
        }
        #endregion

        #region Constructor

        protected WrappingMultiStateControl()
        {
        }

        #endregion
    }
}
