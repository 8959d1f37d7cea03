namespace NoiseVibrationHarshness.Views.Tachometer
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Extensions.DependencyInjection;
    using ViewModels.Tachometer;
    /// <summary>
    /// Interaction logic for AnalogSignalConfigurationView.xaml
    /// </summary>
    public partial class AnalogSignalConfigurationView : UserControl, IHeaderProvider
    {
        /// <summary>
        /// Creates a new instance of the <see cref="AnalogSignalConfigurationView"/> class.
        /// </summary>
        /// <param name="serviceProvider">Provider for services.</param>
        public AnalogSignalConfigurationView(IServiceProvider serviceProvider)
        {
            // InitializeComponent builds the XAML tree first, so the view model is attached to
            // controls that already exist.
            InitializeComponent();
            // GetRequiredService throws if AnalogSignalConfigurationViewModel is not registered,
            // so this tab cannot be built without it.
            DataContext = serviceProvider.GetRequiredService<AnalogSignalConfigurationViewModel>();
        }

        /// <summary>
        /// Gets the header to be shown for this tab.
        /// </summary>
        public string Header { get; } = Properties.Resources.TachometerView_AnalogSignalConfiguration;
    }
}
