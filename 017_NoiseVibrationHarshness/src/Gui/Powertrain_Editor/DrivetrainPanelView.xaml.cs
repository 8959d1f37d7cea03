/*
 * Hosts the drivetrain panel in WPF. The constructor loads the XAML content, makes the given view
 * model the DataContext so the markup's bindings resolve against it, and takes Name from a
 * localized resource string. Advanced is a dependency property, so markup can bind or style
 * against it.
 */
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    /// <summary>
    /// Interaction logic for DrivetrainPanelView.xaml
    /// </summary>
    internal sealed partial class DrivetrainPanelView : UserControl
    {
        /// <summary>
        /// Defaults to true, so the panel starts in advanced mode unless a host sets it false.
        /// </summary>
        public static readonly DependencyProperty AdvancedProperty =
            DependencyProperty.Register(
                nameof(Advanced),
                typeof(bool),
                typeof(DrivetrainPanelView),
                new FrameworkPropertyMetadata(true));

        public bool Advanced
        {
            get => (bool)GetValue(AdvancedProperty);
            set => SetValue(AdvancedProperty, value);
        }

        public DrivetrainPanelView(DrivetrainPanelViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Name = Properties.Resources.Drivetrain;
        }
    }
}
