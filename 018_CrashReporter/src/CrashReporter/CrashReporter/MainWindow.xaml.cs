using CrashReporter.Common;
using CrashReporter.Common.CrashPreferences;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CrashReporter.WPF
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml.
	/// </summary>
	public partial class MainWindow
	{
		readonly string dotNetTraceRestart;
		readonly string logPath;
		readonly CrashReporterResourceManager resources;
		readonly CrashReporterPreferences preferences;
		/// <summary>
		/// Set only by the two buttons; it tells a deliberate choice apart from closing the window
		/// by other means.
		/// </summary>
		bool hasResponded;
		bool isReportSent;

		/// <summary>
		/// Gets the application crashed message.
		/// </summary>
		/// <value>The application crashed message.</value>
		public string ApplicationCrashedMessage { get; }

		/// <summary>
		/// Gets the application crashed report message.
		/// </summary>
		/// <value>The application crashed report message.</value>
		public string ApplicationCrashedReportMessage { get; }

		/// <summary>
		/// Gets the hyperlink message.
		/// </summary>
		/// <value>The hyperlink message.</value>
		public string HyperlinkMessage { get; }

		/// <summary>
		/// Gets the reset application message.
		/// </summary>
		/// <value>The reset application message.</value>
		public string ResetApplicationMessage { get; }

		/// <summary>
		/// Gets the send button text.
		/// </summary>
		/// <value>The send button text.</value>
		public string SendButtonText { get; }

		/// <summary>
		/// Gets the don't send button text.
		/// </summary>
		/// <value>The don't send button text.</value>
		public string DontSendButtonText { get; }

		/// <summary>
		/// Gets the hyperlink button text.
		/// </summary>
		/// <value>The hyperlink button text.</value>
		public string HyperlinkButtonText { get; }

		/// <summary>
		/// Gets or sets a value indicating whether [restart application].
		/// </summary>
		/// <value><c>true</c> if [restart application]; otherwise, <c>false</c>.</value>
		public bool RestartApplication
		{
			// Stored in the preferences, which SendReport saves before any restart.
			get => preferences.RestartApp;
			set => preferences.RestartApp = value;
		}

		/// <summary>
		/// Gets the application crashed image.
		/// </summary>
		/// <value>The application crashed image.</value>
		public BitmapImage ApplicationCrashedImage
		{
			get
			{
				var imageData = resources.GetLocalisedObject("app_crash.png") as byte[];
				if (null != imageData)
				{
					using (var stream = new MemoryStream(imageData))
					{
						var image = new BitmapImage();
						image.BeginInit();
						// OnLoad reads the stream fully during EndInit, because the stream is
						// disposed when the getter returns.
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
		/// Initialises a new instance of the <see cref="MainWindow" /> class.
		/// </summary>
		public MainWindow()
		{
			preferences = new CrashReporterPreferences();
			var commandLineArgs = Environment.GetCommandLineArgs();
			logPath = commandLineArgs.Length > 1 ? commandLineArgs[1] : "";
			// Only the extension of the second argument is replaced, e.g. C:\App\Tool.dll becomes
			// C:\App\Tool.exe; without that argument a fixed install path is used.
			dotNetTraceRestart = (commandLineArgs.Length > 2) ? Path.ChangeExtension(commandLineArgs[2], ".exe") : @"C:\Program Files\Sellalin\DotNetTrace\DotNetTrace.exe";
			// An unrecognised culture name throws here, and App shows the exception message.
			var cultureInfo = commandLineArgs.Length > 3 ? new CultureInfo(commandLineArgs[3]) : CultureInfo.CurrentCulture;
			resources = new CrashReporterResourceManager(cultureInfo, "Oem.dll", null);
			ApplicationCrashedMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppCrashedMsg);
			ApplicationCrashedReportMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppCrashedReportMsg);
			HyperlinkMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdAppCrashedHyperlinkMsg);
			ResetApplicationMessage = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdRestartMsg);
			SendButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdSendNow);
			DontSendButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdDontSend);
			HyperlinkButtonText = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdClickHere);
			Title = (string)resources.GetLocalisedObject(CrashReporterResourceManager.ResIdCrashReporterTitle);
			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			InitializeComponent();
		}

		void OnSendClicked(object sender, EventArgs e)
		{
			// Both flags must be set before Close, since OnClosed reads them.
			hasResponded = true;
			isReportSent = true;
			Close();
		}

		void OnDontSendClicked(object sender, EventArgs e)
		{
			hasResponded = true;
			isReportSent = false;
			Close();
		}

		void OnHyperlinkClicked(object sender, EventArgs e)
		{
			var reportString = ReportBuilder.BuildReport(logPath, resources, out var logProcessingErrors);
			//Create Report Window
			(new CrashReportViewer(string.IsNullOrEmpty(reportString) ? logProcessingErrors : reportString, Title, this)).ShowDialog();
		}

		/// <summary>
		/// The MainWindow.
		/// Executes once we are closing and have made the decision as to whether to send the report or not
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Closing without pressing a button neither sends the report nor restarts, whatever
			// the restart preference says.
			if (hasResponded)
			{
				SendReport(RestartApplication, isReportSent);
			}
			else
			{
				SendReport(false, false);
			}
		}

		/// <summary>
		/// Sends the report now the decision has been made.
		/// </summary>
		/// <param name="restartApp">If set to <c>true</c> the application is restarted.</param>
		/// <param name="shouldSend">If set to <c>true</c> should send.</param>
		void SendReport(bool restartApp, bool shouldSend)
		{
			// The report is handled and the preferences saved before the restart, so the new
			// process starts only after the choice is stored. Failures here are not caught in this
			// method.
			ReportBuilder.HandleReport(logPath, CrashReporterResourceManager.Url, CrashReporterResourceManager.UploadPath, shouldSend);
			preferences.SavePreferences();
			if (restartApp)
			{
				RestartProcess();
			}
		}

		void RestartProcess()
		{
			try
			{
				// Disposing only releases this Process object; the started process keeps running.
				using var process = Process.Start(new ProcessStartInfo()
				{
					WindowStyle = ProcessWindowStyle.Normal,
					CreateNoWindow = true,
					FileName = dotNetTraceRestart
				});
			}
			// Don't prevent the closure of this crash reporter as the user has just seen the window tell them that we're restarting.
			catch (Exception) { }
		}
	}
}
