/*
 * Shows a Windows Forms dialog for reporting an application error and hands the user's input and
 * button clicks to a view model, which does the saving, sending and support-link work. The
 * constructor builds the controls, then copies every edit of the email and comments boxes into the
 * view model's properties. It also fills the application name and support address into label texts
 * loaded from resources. The bug-notice link opens a dialog listing the reporter's files, and the
 * form closes on Escape or when the view model raises its Close event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Velbebex.Common.Properties;
using Velbebex.Common;

namespace MelnoZa.ExceptionReporting
{
	public sealed class HellcatExceptionPrimaryDialog : Form
	{
		private readonly HellcatExceptionReporter reporter;
		private IContainer components;
		private Button moreButton;
		private Button sendErrorButton;
		private TableLayoutPanel dialogLayout;
		private TableLayoutPanel innerButtonLayout;
		private TableLayoutPanel exceptionReportHeaderLayout;
		private Label applicationNotificationLabel;
		private PictureBox errorPictureBox;
		private LinkLabel notificationOfBugLabel;
		private CheckBox sendReportOnCrash;
		private LinkLabel supportUsEmailLinkLabel;
		private TableLayoutPanel basicExceptionNotificationLayout;
		private Label userEmailAddressLabel;
		private TextBox userEmailAddressTextBox;
		private Label commentsLabel;
		private TextBox commentsTextBox;

		/// <summary>
		/// True while the crash checkbox is ticked; InitializeComponent starts it checked.
		/// </summary>
		public bool RestartRequired
		{
			get
			{
				return sendReportOnCrash.Checked;
			}
		}

		public HellcatExceptionPrimaryDialog(HellcatExceptionReporter reporter, string appName, string userAgent)
		{
			this.reporter = reporter;
			HellcatExceptionPrimaryDialogViewModel viewModel = new HellcatExceptionPrimaryDialogViewModel(reporter, appName, userAgent);
			// Lets the view model close this form once its actions finish.
			viewModel.Close += new Action(this.Close);

			// Must run first, because the steps below read and reformat the label texts that the
			// designer resources load.
			InitializeComponent();
			try
			{
				Icon = Velbebex.Common.AppResources.GetIcon("Resources.aimimages.ico");
			}
			catch
			{
				// Used when the resource icon cannot be loaded; the picture box below copies
				// whichever icon ends up set.
				Icon = SystemIcons.Error;
			}
			this.errorPictureBox.Image = this.Icon.ToBitmap();

			userEmailAddressTextBox.TextChanged += (e, args) => viewModel.EmailAddressText = userEmailAddressTextBox.Text;
			commentsTextBox.TextChanged += (e, args) => viewModel.AdditionalInfoText = commentsTextBox.Text;

			this.moreButton.Click += viewModel.SaveToFileButtonClick;
			this.sendErrorButton.Click += viewModel.SendReportButtonClick;

			this.KeyDown += OnDialogKeyDown;
			
			var supportEmailAddress = Resources.Support_Email_Address;

			this.Text = appName;
			this.applicationNotificationLabel.Text = string.Format(CultureInfo.CurrentCulture, this.applicationNotificationLabel.Text, appName);
			this.sendReportOnCrash.Text = string.Format(CultureInfo.CurrentCulture, this.sendReportOnCrash.Text, appName);
			this.supportUsEmailLinkLabel.Text = string.Format(CultureInfo.CurrentCulture, this.supportUsEmailLinkLabel.Text, supportEmailAddress);
			this.supportUsEmailLinkLabel.LinkClicked += viewModel.SupportLinkLabelClicked;
			// Assumes the formatted text ends with the address plus one trailing character; for
			// example, text of length 40 and a 20-character address gives a link starting at 19
			// with length 20.
			this.supportUsEmailLinkLabel.LinkArea = new LinkArea(this.supportUsEmailLinkLabel.Text.Length - supportEmailAddress.Length - 1, supportEmailAddress.Length);
			this.notificationOfBugLabel.Text = string.Format(CultureInfo.CurrentCulture, this.notificationOfBugLabel.Text, appName, Velbebex.ErrorReporting.Properties.Resources.ExceptionPrimaryDialog_click_here);
			// Uses the same rule as the support link, so the click-here phrase must be followed by
			// exactly one character in the format string.
			this.notificationOfBugLabel.LinkArea = new LinkArea(this.notificationOfBugLabel.Text.Length - Velbebex.ErrorReporting.Properties.Resources.ExceptionPrimaryDialog_click_here.Length - 1, Velbebex.ErrorReporting.Properties.Resources.ExceptionPrimaryDialog_click_here.Length);
		}

		private void OnNotificationOfBugLinkClicked(object e, LinkLabelLinkClickedEventArgs args)
		{
			// The contents dialog is modal and is disposed after it closes.
			using (Velbebex.ErrorReporting.ExternalExceptionReporter.ReportContentsDialog dialog = new Velbebex.ErrorReporting.ExternalExceptionReporter.ReportContentsDialog(reporter.Files))
			{
				dialog.ShowDialog();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HellcatExceptionPrimaryDialog));
			this.moreButton = new Button();
			this.sendErrorButton = new Button();
			this.dialogLayout = new TableLayoutPanel();
			this.supportUsEmailLinkLabel = new LinkLabel();
			this.basicExceptionNotificationLayout = new TableLayoutPanel();
			this.userEmailAddressLabel = new Label();
			this.userEmailAddressTextBox = new TextBox();
			this.commentsLabel = new Label();
			this.commentsTextBox = new TextBox();
			this.innerButtonLayout = new TableLayoutPanel();
			this.exceptionReportHeaderLayout = new TableLayoutPanel();
			this.applicationNotificationLabel = new Label();
			this.errorPictureBox = new PictureBox();
			this.notificationOfBugLabel = new LinkLabel();
			this.sendReportOnCrash = new CheckBox();
			this.dialogLayout.SuspendLayout();
			this.basicExceptionNotificationLayout.SuspendLayout();
			this.innerButtonLayout.SuspendLayout();
			this.exceptionReportHeaderLayout.SuspendLayout();
			((ISupportInitialize)(this.errorPictureBox)).BeginInit();
			base.SuspendLayout();

			resources.ApplyResources(this.moreButton, "moreButton");
			this.moreButton.Name = "moreButton";
			this.moreButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.sendErrorButton, "sendErrorButton");
			this.sendErrorButton.Name = "sendErrorButton";
			this.sendErrorButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.dialogLayout, "DialogLayout");
			this.dialogLayout.Controls.Add(this.supportUsEmailLinkLabel, 0, 5);
			this.dialogLayout.Controls.Add(this.basicExceptionNotificationLayout, 0, 2);
			this.dialogLayout.Controls.Add(this.innerButtonLayout, 0, 129);
			this.dialogLayout.Controls.Add(this.exceptionReportHeaderLayout, 0, 0);
			this.dialogLayout.Controls.Add(this.notificationOfBugLabel, 0, 1);
			this.dialogLayout.Controls.Add(this.sendReportOnCrash, 0, 128);
			this.dialogLayout.Name = "DialogLayout";

			resources.ApplyResources(this.supportUsEmailLinkLabel, "supportUsEmailLinkLabel");
			this.supportUsEmailLinkLabel.Name = "supportUsEmailLinkLabel";
			this.supportUsEmailLinkLabel.TabStop = true;
			this.supportUsEmailLinkLabel.UseCompatibleTextRendering = true;

			resources.ApplyResources(this.basicExceptionNotificationLayout, "BasicExceptionNotificationLayout");
			this.basicExceptionNotificationLayout.Controls.Add(this.userEmailAddressLabel, 0, 0);
			this.basicExceptionNotificationLayout.Controls.Add(this.userEmailAddressTextBox, 0, 1);
			this.basicExceptionNotificationLayout.Controls.Add(this.commentsLabel, 0, 5);
			this.basicExceptionNotificationLayout.Controls.Add(this.commentsTextBox, 0, 2);
			this.basicExceptionNotificationLayout.Name = "BasicExceptionNotificationLayout";

			resources.ApplyResources(this.userEmailAddressLabel, "userEmailAddressLabel");
			this.userEmailAddressLabel.Name = "userEmailAddressLabel";
			resources.ApplyResources(this.userEmailAddressTextBox, "userEmailAddressTextBox");
			this.userEmailAddressTextBox.Name = "userEmailAddressTextBox";

			resources.ApplyResources(this.commentsLabel, "commentsLabel");
			this.commentsLabel.Name = "commentsLabel";
			resources.ApplyResources(this.commentsTextBox, "commentsTextBox");
			this.commentsTextBox.Name = "commentsTextBox";

			resources.ApplyResources(this.innerButtonLayout, "InnerButtonLayout");
			this.innerButtonLayout.Controls.Add(this.moreButton, 0, 0);
			this.innerButtonLayout.Controls.Add(this.sendErrorButton, 1, 0);
			this.innerButtonLayout.Name = "InnerButtonLayout";

			resources.ApplyResources(this.exceptionReportHeaderLayout, "exceptionReportHeaderLayout");
			this.exceptionReportHeaderLayout.Controls.Add(this.applicationNotificationLabel, 0, 0);
			this.exceptionReportHeaderLayout.Controls.Add(this.errorPictureBox, 1, 0);
			this.exceptionReportHeaderLayout.Name = "exceptionReportHeaderLayout";

			resources.ApplyResources(this.applicationNotificationLabel, "applicationNotificationLabel");
			this.applicationNotificationLabel.BackColor = SystemColors.GradientInactiveCaption;
			this.applicationNotificationLabel.ForeColor = SystemColors.ControlText;
			this.applicationNotificationLabel.Name = "applicationNotificationLabel";
			resources.ApplyResources(this.errorPictureBox, "errorPictureBox");
			this.errorPictureBox.BackColor = SystemColors.GradientInactiveCaption;
			this.errorPictureBox.Name = "errorPictureBox";
			this.errorPictureBox.TabStop = false;

			resources.ApplyResources(this.notificationOfBugLabel, "notificationOfBugLabel");
			this.notificationOfBugLabel.Name = "notificationOfBugLabel";
			this.notificationOfBugLabel.TabStop = true;
			this.notificationOfBugLabel.UseCompatibleTextRendering = true;
			this.notificationOfBugLabel.LinkClicked += OnNotificationOfBugLinkClicked;

			resources.ApplyResources(this.sendReportOnCrash, "sendReportOnCrash");
			this.sendReportOnCrash.Checked = true;
			this.sendReportOnCrash.CheckState = CheckState.Checked;
			this.sendReportOnCrash.Name = "sendReportOnCrash";
			this.sendReportOnCrash.UseVisualStyleBackColor = true;
			base.AcceptButton = this.sendErrorButton;
			resources.ApplyResources(this, "$this");
			base.Controls.Add(this.dialogLayout);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ExceptionPrimaryDialog";
			base.AutoScaleMode = AutoScaleMode.Font;
			base.KeyPreview = true;
			this.dialogLayout.ResumeLayout(false);
			this.dialogLayout.PerformLayout();
			this.basicExceptionNotificationLayout.ResumeLayout(false);
			this.basicExceptionNotificationLayout.PerformLayout();
			this.innerButtonLayout.ResumeLayout(false);
			this.exceptionReportHeaderLayout.ResumeLayout(false);
			this.exceptionReportHeaderLayout.PerformLayout();
			((ISupportInitialize)(this.errorPictureBox)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void OnDialogKeyDown(object e, KeyEventArgs args)
		{
			// The form sees Escape even when a child control has focus, because
			// InitializeComponent sets KeyPreview.
			if (args.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}

	}
}
