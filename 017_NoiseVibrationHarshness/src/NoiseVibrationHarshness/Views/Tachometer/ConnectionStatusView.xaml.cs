namespace NoiseVibrationHarshness.Views.Tachometer
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Extensions.DependencyInjection;
    using ViewModels.Tachometer;

    /// <summary>
    /// Interaction logic for ConnectionStatusView.xaml.
    /// </summary>
    public partial class ConnectionStatusView : UserControl
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ConnectionStatusView"/> class.
        /// </summary>
        /// <param name="serviceProvider">Provider for services.</param>
        public ConnectionStatusView(IServiceProvider serviceProvider)
        {
            InitializeComponent();
            // GetRequiredService throws when ConnectionStatusViewModel is not registered rather
            // than leaving the view unbound.
            this.DataContext = serviceProvider.GetRequiredService<ConnectionStatusViewModel>();
        }
    }
}
