/*
 * Code-behind for a channel options panel. It forwards tab selection changes to the commands of
 * its ChannelOptionsPanelViewModel and re-binds the channel colour whenever the DataContext
 * changes. It also sets a view model flag saying whether the manage-probes area would be cut off,
 * recomputed on load and on resizes. The handlers that use `_channelOptionsPanelViewModel` with
 * `!` expect a ChannelOptionsPanelViewModel to have arrived as DataContext before they fire.
 */
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.OptionsPanel;

namespace GarraRio.Wpf.OptionsPanel
{
    internal sealed partial class ChannelOptionsPanelView: OptionPanelControl
    {
        /// <summary>
        /// Resolved from the IoC container by a table-supplied key; only used to build the Title
        /// when the DataContext changes.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>((StringTable.GetString(2164)));

        /// <summary>
        /// Stays null until a ChannelOptionsPanelViewModel arrives as DataContext; a later
        /// DataContext of another type leaves the previous view model in this field.
        /// </summary>
        private ChannelOptionsPanelViewModel? _channelOptionsPanelViewModel;

        /// <summary>
        /// The base constructor gets a flag computed from a value-table entry.
        /// </summary>
        public ChannelOptionsPanelView() : base((ValueTable.GetInt(4))!=0)
        {
            this.InitializeComponent();
            // The DataContext hook does the view model wiring, and the Unloaded hook undoes the
            // colour binding.
            this.DataContextChanged += (this.OnDataContextChanged);
            this.Unloaded += (this.OnUnloaded);
        }

        private void OnOptionsPanelTabItemSelected(object sender, RoutedEventArgs e)
        {
            this._channelOptionsPanelViewModel!.Selected.Execute(null);
        }

        private void OnOptionsPanelTabItemUnselected(object sender, RoutedEventArgs e)
        {
            this._channelOptionsPanelViewModel!.Unselected.Execute(null);
        }

        private void OptionPanelControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RecalculateManageProbesWithinScrollablePanelCutOff();
        }

        private void OnChannelOptionsViewLoaded(object sender, RoutedEventArgs e)
        {
            this.RecalculateManageProbesWithinScrollablePanelCutOff();
        }

        private void OnFixedManageProbesViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RecalculateManageProbesWithinScrollablePanelCutOff();
        }

        /// <summary>
        /// Runs on load, on panel resize and on resize of the fixed manage-probes view, since each
        /// can change the heights compared here.
        /// </summary>
        private void RecalculateManageProbesWithinScrollablePanelCutOff()
        {
            // All six named elements must be present in the visual tree; if any lookup fails, for
            // instance before the template is applied, the flag is left unchanged.
            if (VisualTreeQueries.FindDescendantByName<ContentControl>(this, (StringTable.GetString(2237))) is not ContentControl fixedOptionsPanel ||
                VisualTreeQueries.FindDescendantByName<Border>(this, (StringTable.GetString(2367))) is not Border channelOptionsTabItemBorder ||
                VisualTreeQueries.FindDescendantByName<ContentControl>(this, (StringTable.GetString(2809))) is not ContentControl fixedManageProbesView ||
                VisualTreeQueries.FindDescendantByName<ContentControl>(this, (StringTable.GetString(3051))) is not ContentControl fixedChannelTabMinimizeViewContent ||
                VisualTreeQueries.FindDescendantByName<DockPanel>(this, (StringTable.GetString(2887))) is not DockPanel channelOptionsDockPanel ||
                VisualTreeQueries.FindDescendantByName<ContentControl>(this, (StringTable.GetString(2951))) is not ContentControl fixedManageProbesViewPresenter)
            {
                return;
            }

            // The first argument is the fixed manage-probes view's height and the second is its
            // presenter's height.
            double minimizedTabHeight = this.GetMinimizedTabHeight(fixedManageProbesView.ActualHeight, fixedManageProbesViewPresenter.ActualHeight);
            double heightOfEverythingExceptScrollablePanel =
                (ValueTable.GetDouble(8)) + fixedChannelTabMinimizeViewContent.ActualHeight + fixedOptionsPanel.ActualHeight + minimizedTabHeight;

            // For example, a dock panel 500 high with a tab border 40 high leaves 460; fixed parts
            // summing to 470 would set the flag to true.
            double availableHeight = channelOptionsDockPanel.ActualHeight - channelOptionsTabItemBorder.ActualHeight;

            this._channelOptionsPanelViewModel!.IsManageProbesWithinScrollablePanelCutOff = heightOfEverythingExceptScrollablePanel > availableHeight;
        }

        /// <summary>
        /// Returns the first height above the table threshold, checking the first argument before
        /// the second; if neither qualifies, it returns a table default.
        /// </summary>
        private double GetMinimizedTabHeight(double minimizedChannelOptionsTabViewHeight, double minimizedManageProbesViewHeight)
        {
            if (minimizedChannelOptionsTabViewHeight > (ValueTable.GetDouble(2)))
            {
                return minimizedChannelOptionsTabViewHeight;
            }
            else if (minimizedManageProbesViewHeight > (ValueTable.GetDouble(2)))
            {
                return minimizedManageProbesViewHeight;
            }
            else
            {
                return (ValueTable.GetDouble(24));
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The Title is reset for every DataContext change, even when the new value is not a
            // ChannelOptionsPanelViewModel.
            this.Title = string.Format(this._localizer.GetString((StringTable.GetString(1457))), string.Empty);

            if (this._channelOptionsPanelViewModel is not null)
            {
                // The outgoing view model is told it is unselected before it is replaced.
                this._channelOptionsPanelViewModel.Unselected.Execute(null);
            }

            if (e.NewValue is not ChannelOptionsPanelViewModel vm)
            {
                return;
            }

            this._channelOptionsPanelViewModel = vm;

            this.ChannelName = vm.ChannelName;

            // Clearing first detaches the colour from any previous view model before binding to
            // the new one.
            System.Windows.Data.BindingOperations.ClearBinding(this, OptionPanelControl.ChannelColorProperty);

            // Bind the channel color property to the channel color on the view model
            System.Windows.Data.BindingOperations.SetBinding(
                this,
                OptionPanelControl.ChannelColorProperty,
                new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression((ChannelOptionsPanelViewModel vm0)=>(vm0.ChannelColor as object))),
                    Source = vm,
                    Converter = new Helpers.Converters.ChannelColourConverter(),
                    Mode = System.Windows.Data.BindingMode.OneWay
                }
            );

            this.RefreshChannelOptions();
        }

        private void OnUnloaded(
            object? sender,
            RoutedEventArgs e)
        {
            // Dropping the binding on unload releases the link to the view model, and the tab
            // control is set back to a table-supplied index.
            System.Windows.Data.BindingOperations.ClearBinding(this, OptionPanelControl.ChannelColorProperty);
            this.ChannelOptionsTabControl.SelectedIndex = (ValueTable.GetInt(1));
        }
    }
}
