/*
 * Shows the vehicle categories and vehicles from the current PDU definitions in a breadcrumb
 * selector hosted inside this wizard step, and stores the chosen vehicle's id on the tach
 * controller when the user presses Next. Next is enabled only while the selected item has no
 * children, so a category has to be drilled into before moving on. Back first climbs the
 * selector's hierarchy and leaves the step only when nothing is selected, clearing the vehicle id
 * at that point. Each time the step is shown, it asks for the Settings tab through MoveToTab.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using VehiclePduDefinitionsFile = Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;
using Velbebex.Windows.Controls;
using TSWizards;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages;

public class PduVehicleSelectionStage : BaseStepNoHelp, IMoveToTabNotifier
{
    readonly IServiceProvider _serviceProvider;
    readonly BreadcrumbGuidSelector _breadcrumbGuidSelector;

    VehiclePduDefinitionsFile.Vehicle? _selectedVehicle;

    System.ComponentModel.IContainer? _components = null;
    System.Windows.Forms.Integration.ElementHost _elementHost;

    public PduVehicleSelectionStage(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;

        InitializeComponent();

        StepTitle = Properties.Resources.Wizards_StepTitle;

        var vehiclePduDefinitions = VehiclePduDefinitionsFile.VehiclePduDefinitionsManager.Current.PduDefinitions;

        // Builds a two-level flat list: categories get Guid.Empty as their parent, and each
        // vehicle gets its category's id, which the selector uses to nest them.
        var idList = new ObservableCollection<BreadcrumbGuidSelector.IdItem>();
        if (vehiclePduDefinitions?.VehicleCategories != null)
        {
            foreach (var category in vehiclePduDefinitions.VehicleCategories)
            {
                idList.Add(new BreadcrumbGuidSelector.IdItem(category.Id, category.Name, Guid.Empty));
                var vehicles = category.Vehicles;
                for (var i = 0; i < vehicles.Length; i++)
                {
                    var vehicle = vehicles[i];
                    idList.Add(new BreadcrumbGuidSelector.IdItem(vehicle.Id, vehicle.Name, category.Id));
                }
            }
        }

        _breadcrumbGuidSelector = new BreadcrumbGuidSelector
        {
            ItemsSource = idList,
            Prompt = Properties.Resources.VehicleTypeOrCategoryStage_SelectAnOption
        };

        // The ElementHost must already exist at this point, which the call to InitializeComponent
        // guarantees.
        _elementHost.Child = _breadcrumbGuidSelector;

        // Keeps Next in step with the selection, and skips the update while no wizard is attached.
        _breadcrumbGuidSelector.SelectedItemChanged += (_, _) =>
        {
            if (Wizard == null!) return;
            Wizard.NextEnabled = !_breadcrumbGuidSelector.SelectedItemHasChildren;
        };
    }

    public event EventHandler? VehicleSelected;

    /// <summary>
    /// Raised when the wizard wants to move to another window.
    /// </summary>
    public event Action<NVHTab>? MoveToTab;

    public VehiclePduDefinitionsFile.Vehicle? SelectedVehicle
    {
        get => _selectedVehicle;
        private set => _selectedVehicle = value;
    }

    public void InvokeMoveToTabEvent(NVHTab tab) => MoveToTab?.Invoke(tab);

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        if (Wizard != null!)
        {
            Wizard.NextEnabled = !_breadcrumbGuidSelector.SelectedItemHasChildren;
        }

        // This runs on every show, not only the first.
        InvokeMoveToTabEvent(NVHTab.Settings);
    }

    protected override void OnSystemColorsChanged(EventArgs e)
    {
        base.OnSystemColorsChanged(e);
    }

    protected override void OnBack()
    {
        if (_breadcrumbGuidSelector.SelectedItem == null)
        {
            // With nothing selected, Back leaves the step and clears any previously stored vehicle
            // id.
            _serviceProvider.GetRequiredService<ITachController>().PduVehicleId = null;

            base.OnBack();
        }
        else
        {
            // find previous selected item
            BreadcrumbGuidSelector.IdItem? previousItem =
                _breadcrumbGuidSelector.ItemsSource
                    .SingleOrDefault(a => a.Id == _breadcrumbGuidSelector.SelectedItem.Parent);

            // When the selection is a leaf, Back goes two levels up instead of one. For example, a
            // selected vehicle leads to its category and then to that category's parent. For a
            // top-level category with a Guid.Empty parent, that parent matches no item unless some
            // id is empty, so the selection becomes null. SingleOrDefault throws if ids are
            // duplicated.
            if (previousItem != null &&
                !_breadcrumbGuidSelector.ItemsSource.Any(a => a.Parent == _breadcrumbGuidSelector.SelectedItem.Id))
            {
                previousItem =
                    _breadcrumbGuidSelector.ItemsSource
                        .SingleOrDefault(a => a.Id == previousItem.Parent);
            }

            // previousItem can be null
            _breadcrumbGuidSelector.SelectedItem = previousItem!;
        }
    }

    protected override void OnNext()
    {
        if (_breadcrumbGuidSelector.SelectedItem == null)
        {
            SelectedVehicle = null;
        }
        else
        {
            // A selection with no matching vehicle, or missing definitions, leaves SelectedVehicle
            // null.
            SelectedVehicle =
                VehiclePduDefinitionsFile.VehiclePduDefinitionsManager
                    .Current
                    .PduDefinitions?.FindVehicle(_breadcrumbGuidSelector.SelectedItem.Id);
        }

        // A null vehicle clears the controller's id rather than keeping the old one.
        _serviceProvider.GetRequiredService<ITachController>().PduVehicleId = SelectedVehicle?.Id;

        base.OnNext();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && _components != null)
        {
            _components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// MemberNotNull tells the compiler _elementHost is set after this call, so the constructor can
    /// use it without null warnings.
    /// </summary>
    [MemberNotNull(nameof(_elementHost))]
    void InitializeComponent()
    {
        _elementHost = new System.Windows.Forms.Integration.ElementHost();
        SuspendLayout();
        // ElementHost
        _elementHost.Location = new System.Drawing.Point(0, 0);
        _elementHost.Name = "elementHost";
        _elementHost.Size = new System.Drawing.Size(73, 73);
        // PduVehicleSelectionStage
        AutoScaleDimensions = new System.Drawing.SizeF(11F, 9F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoScroll = true;
        Controls.Add(_elementHost);
        Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        Name = "VehicleTypeOrCategoryStage";
        Size = new System.Drawing.Size(472, 192);
        StepDescription = "";
        StepTitle = "Select the vehicle";
        Description.Location = new System.Drawing.Point(45, 47);
        Description.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        Description.Size = new System.Drawing.Size(211, 300);
        Description.Text = "";
        _elementHost.Dock = System.Windows.Forms.DockStyle.Left;
        _elementHost.TabIndex = 0;
        base.Controls.SetChildIndex(_elementHost, 0);
        PerformLayout();
        ResumeLayout(false);
    }
}
