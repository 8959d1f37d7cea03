/*
 * Lets the user pick a vehicle from the current PDU definitions in a breadcrumb selector of
 * categories and vehicles. The constructor flattens categories and their vehicles into one list of
 * items linked by parent ids. It also keeps the Finish and Back buttons in step with the
 * selection. Back moves the selection up a level, and Finish looks up the selected item as a
 * vehicle, stores it and sets a true dialog result.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;
using Velbebex.Windows.Controls;
namespace NoiseVibrationHarshness.Gui.Wizards;
/// <summary>
/// Interaction logic for PduVehicleSelectionWizard.xaml
/// </summary>
public partial class PduVehicleSelectionWizard : Window
{
    public PduVehicleSelectionWizard()
    {
        InitializeComponent();

        var pduDefinitions = VehiclePduDefinitionsManager.Current.PduDefinitions;
        var itemsSource = new ObservableCollection<BreadcrumbGuidSelector.IdItem>();
        if (pduDefinitions?.VehicleCategories is not null)
        {
            foreach (var category in pduDefinitions.VehicleCategories)
            {
                // Categories get Guid.Empty as parent, which marks them as top-level items; each
                // vehicle points to its category's id.
                itemsSource.Add(new BreadcrumbGuidSelector.IdItem(
                    category.Id,
                    category.Name,
                    Guid.Empty
                ));
                foreach (var vehicle in category.Vehicles)
                {
                    itemsSource.Add(new BreadcrumbGuidSelector.IdItem(
                        vehicle.Id,
                        vehicle.Name,
                        category.Id
                    ));
                }
            }
        }
        Selector.ItemsSource = itemsSource;
        Selector.SelectedItemChanged += (_, _) =>
        {
            // Finish is enabled only while the selected item has no children.
            FinishButton.IsEnabled = !Selector.SelectedItemHasChildren;
            BackButton.IsEnabled = Selector.SelectedItem != null;
        };
    }

    public Vehicle? SelectedVehicle { get; private set; }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        if (Selector.SelectedItem != null)
        {
            // SingleOrDefault throws if two items share the parent's id.
            var currentParent = Selector.ItemsSource.SingleOrDefault(i => i.Id == Selector.SelectedItem.Parent);
            // If the selected item has no children, go back past its parent to the grandparent level.
            if (currentParent != null && !Selector.ItemsSource.Any(i => i.Parent == Selector.SelectedItem.Id))
            {
                currentParent = Selector.ItemsSource.SingleOrDefault(i => i.Id == currentParent.Parent);
            }
            // Example: with a vehicle under category C selected, currentParent is first C, then
            // the item with id Guid.Empty, which is none, so the selection is cleared.
            Selector.SelectedItem = currentParent;
        }
    }

    private void FinishButton_Click(object sender, RoutedEventArgs e)
    {
        if (
            Selector.SelectedItem != null &&
            !Selector.SelectedItemHasChildren &&
            VehiclePduDefinitionsManager.Current.PduDefinitions != null
        )
        {
            SelectedVehicle = VehiclePduDefinitionsManager.Current.PduDefinitions.FindVehicle(Selector.SelectedItem.Id);
            DialogResult = true;
        }
    }
}
