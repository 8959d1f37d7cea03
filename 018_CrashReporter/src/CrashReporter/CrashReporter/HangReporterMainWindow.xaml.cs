using CrashReporter.Common;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CrashReporter.WPF
{
	/// <summary>
	///     Interaction logic for HangReporterMainWindow.xaml
	/// </summary>
	public partial class HangReporterMainWindow
	{
		readonly string logPath;
		readonly CrashReporterResourceManager resources;
		bool isReportSent;
		readonly string processId;

		/// <summary>
		///     Gets the unexpected closure message.
		/// </summary>
		/// <value>The unexpected closure message.</value>
		public string UnexpectedClosureMessage { get; }

		/// <summary>
		///     Gets the report created message.
		/// </summary>
		/// <value>The report created message.</value>
		public string ReportCreatedMessage { get; }

		/// <summary>
		///     Gets the hyperlink message.
		/// </summary>
		/// <value>The hyperlink message.</value>
		public string HyperlinkMessage { get; }

		/// <summary>
		///     Gets the send button text.
		/// </summary>
		/// <value>The send button text.</value>
		public string SendButtonText { get; }

		/// <summary>
		///     Gets the don't send button text.
		/// </summary>
		/// <value>The don't send button text.</value>
		public string DontSendButtonText { get; }

		/// <summary>
		///     Gets the hyperlink button text.
		/// </summary>
		/// <value>The hyperlink button text.</value>
		public string HyperlinkButtonText { get; }

		/// <summary>
		///     Gets the application crashed image.
		/// </summary>
		/// <value>The application crashed image.</value>
		public BitmapImage ApplicationCrashedImage
		{
			get
			{
				// A missing resource, or one that is not a byte array, yields an empty image
				// instead of an exception.
				var imageData = resources.GetLocalisedObject("app_hang.png") as byte[];
				if (null != imageData)
				{
					using (var stream = new MemoryStream(imageData))
					{
						var image = new BitmapImage();
						image.BeginInit();
						// OnLoad makes EndInit read the whole stream, so the image stays usable
						// after the using block disposes the MemoryStream.
						image.CacheOption = BitmapCacheOption.OnLoad;
						image.StreamSource = stream;
						image.EndInit();
						return image;
					}
				}

				return new BitmapImage();
			}
		}

		/// <summary>
		///     Initialises a new instance of the <see cref="HangReporterMainWindow" /> class.
		/// </summary>
		public HangReporterMainWindow()
		{
			// Index 0 is the executable, so these indices are one higher than in App's e.Args:
			// with five arguments, commandLineArgs[3] is the culture and commandLineArgs[5] the
			// process id.
			var commandLineArgs = Environment.GetCommandLineArgs();
			logPath = commandLineArgs.Length > 1 ? commandLineArgs[1] : "";
			processId = commandLineArgs.Length > 5 ? commandLineArgs[5] : "";
			// An unknown culture name throws here, and App catches and ignores exceptions from
			// this window.
			var cultureInfo = commandLineArgs.Length > 3 ? new CultureInfo(commandLineArgs[3]) : CultureInfo.CurrentCulture;
			resources = new CrashReporterResourceManager(cultureInfo, "Oem.dll", null);
			UnexpectedClosureMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppHangDetectedMsg);
			ReportCreatedMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppCrashedReportMsg);
			HyperlinkMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppCrashedHyperlinkMsg);
			SendButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdSendNow);
			DontSendButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdDontSend);
			HyperlinkButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdClickHere);
			Title = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdCrashReporterTitle);
			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			InitializeComponent();
		}

		void OnSendClicked(object sender, EventArgs e)
		{
			// Only this flag reaches SendReport; closing the window any other way leaves it false,
			// so nothing is sent.
			isReportSent = true;
			Close();
		}

		void OnDontSendClicked(object sender, EventArgs e)
		{
			isReportSent = false;
			Close();
		}

		void OnHyperlinkClicked(object sender, EventArgs e)
		{
			// When no report text is built, the viewer shows the log processing errors instead.
			var reportString = ReportBuilder.BuildReport(logPath, resources, out var logProcessingErrors);
			//Create Report Window
			(new CrashReportViewer(string.IsNullOrEmpty(reportString) ? logProcessingErrors : reportString, Title, this)).ShowDialog();
		}

		/// <summary>
		///     Executes once we are closing and have made the decision as to whether to send the report or not.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// OnClosed runs for every way the window closes, so the send decision is always acted
			// on here, after the base handler.
			SendReport(isReportSent);
		}

		/// <summary>
		///     Sends the report now the decision has been made.
		/// </summary>
		/// <param name="shouldSend">If set to <c>true</c> should send.</param>
		void SendReport(bool shouldSend)
		{
			try
			{
				ReportBuilder.HandleHangReport(logPath, CrashReporterResourceManager.Url, shouldSend);
			}
			// Don't propagate errors to the user for the hang reporter parent process could still be running and may
			// finish the report sending when we ignore that the child process was unable to finish its own job.
			catch (Exception)
			{
			}
		}
	}
}
