/*
 * A ListBox that lays its items out in a StackPanel following PanelOrientation, and wraps each
 * plain item in a MultiStateRowItem that takes the row's orientation, content alignment and border
 * flags. Items that are already MultiStateRowItemBase act as their own containers. The control
 * listens for collection changes on whatever ItemsSource it is given. After an Add, if
 * SelectedItem differs from the current item of Items, it marks the selected item's container as
 * selected again.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.MVVM.Extensions;
using ListBox = System.Windows.Controls.ListBox;

namespace GarraRio.Wpf.Controls.MultiState
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(MultiStateRowItem))]
    internal sealed class MultiStateButtonRow : ListBox
    {
        public static readonly DependencyProperty PanelOrientationProperty = DependencyProperty.Register(nameof(PanelOrientation), typeof(Orientation), typeof(MultiStateButtonRow), new FrameworkPropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty BottomBorderProperty = DependencyProperty.Register(nameof(BottomBorder), typeof(bool), typeof(MultiStateButtonRow), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty RightBorderProperty = DependencyProperty.Register(nameof(RightBorder), typeof(bool), typeof(MultiStateButtonRow), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HorizontalButtonContentAlignmentProperty = DependencyProperty.Register(nameof(HorizontalButtonContentAlignment), typeof(HorizontalAlignment), typeof(MultiStateButtonRow), new UIPropertyMetadata(HorizontalAlignment.Center));

        public MultiStateButtonRow()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));

            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // Binding to this control itself, with the path read from the lambda, makes the panel
            // orientation follow PanelOrientation whenever it changes.
            panel.SetBinding(StackPanel.OrientationProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateButtonRow>(x => x.PanelOrientation)),
            });

            // Marks the StackPanel as the panel that hosts the generated item containers.
            panel.SetValue(Panel.IsItemsHostProperty, true);
            ItemsPanel = new ItemsPanelTemplate(panel);

            // Keeps SelectedItem in step with the current item of the Items view, which
            // onCollectionChanged compares against.
            IsSynchronizedWithCurrentItem = true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // The values are copied once, when the container is created, so later changes to the
            // row's properties do not reach containers that already exist.
            return new MultiStateRowItem()
            {
                PanelOrientation = PanelOrientation,
                HorizontalContentAlignment = HorizontalButtonContentAlignment,
                BottomBorder = BottomBorder,
                RightBorder = RightBorder
            };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A MultiStateRowItemBase item is placed in the panel as it is, so
            // GetContainerForItemOverride runs only for other items.
            return item is MultiStateRowItemBase;
        }

        public Orientation PanelOrientation
        {
            get { return (Orientation)GetValue(PanelOrientationProperty); }
            set { SetValue(PanelOrientationProperty, value); }
        }

        public bool BottomBorder
        {
            get { return (bool)GetValue(BottomBorderProperty); }
            set { SetValue(BottomBorderProperty, value); }
        }

        public bool RightBorder
        {
            get { return (bool)GetValue(RightBorderProperty); }
            set { SetValue(RightBorderProperty, value); }
        }

        public HorizontalAlignment HorizontalButtonContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalButtonContentAlignmentProperty); }
            set { SetValue(HorizontalButtonContentAlignmentProperty, value); }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The handler is removed from the old source before it is added to the new one, so a
            // replaced collection no longer calls back into this row.
            if (oldValue is INotifyCollectionChanged oldSource)
            {
                oldSource.CollectionChanged -= onCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += onCollectionChanged;
            }
        }

        private void onCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions matter, and nothing is done when the selection already matches the
            // current item.
            if (e.Action != NotifyCollectionChangedAction.Add ||
                ReferenceEquals(SelectedItem, Items.CurrentItem))
            {
                return;
            }
            // ContainerFromItem yields null when the selected item has no container yet, and the
            // type check then skips it.
            if (ItemContainerGenerator.ContainerFromItem(SelectedItem) is MultiStateRowItemBase container)
            {
                container.IsSelected = true;
            }
        }
    }
}
