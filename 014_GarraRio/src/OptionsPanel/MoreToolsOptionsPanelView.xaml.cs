/*
 * Reorders a list of option groups for a two-column panel and exposes the result as the read-only
 * ArrangedItems dependency property. The source list arrives through OnISourceItemsChanged, which
 * builds a new interleaved collection and stores it through the private key uy. The public
 * ArrangedItemsProperty is taken from that key in the static constructor, after the static field
 * initializers have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Extensions;
using Converters;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for MoreToolsOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class MoreToolsOptionsPanelView : MoreToolsOptionsPanelControl
    {
        protected static Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(1429));

        public MoreToolsOptionsPanelView()
        {
            this.InitializeComponent();
            this.Title = ResourceLocalizer.GetString(StringTable.GetString(1241));
        }
        static MoreToolsOptionsPanelView()
        {
            ArrangedItemsProperty = uy.DependencyProperty;
        }

        public ObservableCollection<MoreToolsGroupViewModel> ArrangedItems
        {
            get { return (ObservableCollection<MoreToolsGroupViewModel>)base.GetValue(ArrangedItemsProperty); }
        }
        private static readonly DependencyPropertyKey uy = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<MoreToolsOptionsPanelView>(vf => vf.ArrangedItems), typeof(ObservableCollection<MoreToolsGroupViewModel>), typeof(MoreToolsOptionsPanelView), new PropertyMetadata(new ObservableCollection<MoreToolsGroupViewModel>()));
        public static readonly DependencyProperty ArrangedItemsProperty;

        protected override void OnISourceItemsChanged(ObservableCollection<MoreToolsGroupViewModel> items)
        {
            if (items == null)
            {
                return;
            }

            var arrangedItems = new List<MoreToolsGroupViewModel>();

            const int columnCount = 2;
            // The left column gets the larger half: 5 items give 3 rows, 4 items give 2.
            int rowCount = (int)Math.Ceiling(items.Count / (double)columnCount);

            for (int j = 0; j < rowCount; j++)
                arrangedItems.Add(items[j]);

            // Each right-column item is placed just after its row partner. For 5 items the first
            // loop yields [0,1,2], item 3 goes in at index 1 giving [0,3,1,2], and item 4 at index
            // 3 giving [0,3,1,4,2], so consecutive pairs form rows. With an even count the last
            // index reaches the end and the item is appended.
            int index = 1;
            for (int j = rowCount; j < items.Count; j++)
            {
                if (index < arrangedItems.Count)
                    arrangedItems.Insert(index, items[j]);
                else
                    arrangedItems.Add(items[j]);
                index += 2;
            }

            // A new collection replaces the old value each time, and an empty source gives an
            // empty collection.
            base.SetValue(uy, new ObservableCollection<MoreToolsGroupViewModel>(arrangedItems));
        }
    }
}
