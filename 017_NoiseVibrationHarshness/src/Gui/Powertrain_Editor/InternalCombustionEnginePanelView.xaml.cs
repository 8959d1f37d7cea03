/*
 * Hosts the engine panel in WPF, set up the same way as the drivetrain panel, with Advanced again
 * defaulting to true. LoadPulleys and SavePulleys let a host trigger loading or saving of custom
 * pulleys without holding the view model. Each one forwards to the view model that DataContext
 * holds at call time.
 */
using System.Windows;
using System.Windows.Controls;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    /// <summary>
    /// Interaction logic for InternalCombustionEnginePanelView.xaml
    /// </summary>
    internal sealed partial class InternalCombustionEnginePanelView : UserControl
    {
        public static readonly DependencyProperty AdvancedProperty =
            DependencyProperty.Register(
                nameof(Advanced),
                typeof(bool),
                typeof(InternalCombustionEnginePanelView),
                new FrameworkPropertyMetadata(true));

        public bool Advanced
        {
            get => (bool)GetValue(AdvancedProperty);
            set => SetValue(AdvancedProperty, value);
        }

        public InternalCombustionEnginePanelView(InternalCombustionEnginePanelViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Name = Properties.Resources.Engine;
        }

        public void LoadPulleys()
        {
            // If DataContext has been cleared or replaced by another type, the call does nothing
            // and raises no error.
            if (DataContext is InternalCombustionEnginePanelViewModel viewModel)
            {
                viewModel.LoadCustomPulleys();
            }
        }

        public void SavePulleys()
        {
            if (DataContext is InternalCombustionEnginePanelViewModel viewModel)
            {
                viewModel.SaveCustomPulleys();
            }
        }
    }
}
