namespace NoiseVibrationHarshness.Views.Tachometer
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Extensions.DependencyInjection;
    using ViewModels.Tachometer;
    /// <summary>
    /// Interaction logic for StaticRpmConfigurationView.xaml
    /// </summary>
    public partial class StaticRpmConfigurationView : UserControl, IHeaderProvider
    {
        /// <summary>
        /// Creates a new instance of the <see cref="StaticRpmConfigurationView"/> class.
        /// </summary>
        /// <param name="serviceProvider">Provider for services.</param>
        public StaticRpmConfigurationView(IServiceProvider serviceProvider)
        {
            // InitializeComponent builds the XAML tree first, so the view model is attached to
            // controls that already exist.
            InitializeComponent();

            // GetRequiredService throws if StaticRpmConfigurationViewModel is not registered, so
            // this tab cannot be built without it.
            DataContext = serviceProvider.GetRequiredService<StaticRpmConfigurationViewModel>();
        }

        /// <summary>
        /// Gets the header to be shown for this tab.
        /// </summary>
        public string Header { get; } = Properties.Resources.TachometerView_StaticRpmConfiguration;
    }
}
