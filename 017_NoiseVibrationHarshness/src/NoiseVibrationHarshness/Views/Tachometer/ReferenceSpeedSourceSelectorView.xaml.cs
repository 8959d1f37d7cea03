namespace NoiseVibrationHarshness.Views.Tachometer
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Extensions.DependencyInjection;
    using ViewModels.Tachometer;
    /// <summary>
    /// Interaction logic for ReferenceSpeedSourceSelectorView.xaml.
    /// </summary>
    public partial class ReferenceSpeedSourceSelectorView : UserControl
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ReferenceSpeedSourceSelectorView"/> class.
        /// </summary>
        /// <param name="serviceProvider">Provider for services.</param>
        public ReferenceSpeedSourceSelectorView(IServiceProvider serviceProvider)
        {
            InitializeComponent();

            // GetRequiredService throws when ReferenceSpeedSourceSelectorViewModel is not
            // registered, so construction fails instead of showing an unbound selector.
            DataContext = serviceProvider.GetRequiredService<ReferenceSpeedSourceSelectorViewModel>();
        }
    }
}
