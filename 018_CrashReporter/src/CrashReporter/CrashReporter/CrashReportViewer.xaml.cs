namespace CrashReporter.WPF
{
	/// <summary>
	/// Interaction logic for CrashReportViewer.
	/// </summary>
	public partial class CrashReportViewer
	{
		/// <summary>
		/// Gets the report.
		/// </summary>
		/// <value>The report.</value>
		public string Report { get; }

		/// <summary>
		/// Initialises a new instance of the <see cref="CrashReportViewer"/> class.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <param name="title">The title.</param>
		/// <param name="owner">The owner.</param>
		public CrashReportViewer(string report, string title, System.Windows.Window owner)
		{
			Title = title;
			Owner = owner;
			Report = report;
			// Owner is assigned first because it decides the placement: centred on the owner
			// window when one is given, otherwise on the screen.
			WindowStartupLocation = null == Owner ? System.Windows.WindowStartupLocation.CenterScreen : System.Windows.WindowStartupLocation.CenterOwner;
			InitializeComponent();
		}
	}
}
