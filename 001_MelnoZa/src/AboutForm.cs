using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Velbebex.Devices;
using Velbebex.Common;
using System.Reflection;
using System.Drawing;
using System.Globalization;
//
using MelnoZa.Common;
using MelnoZa.Common.Security;
using HellCat.Properties;
//

/// <summary>
/// Form dialog to display diagnostic information.
/// </summary>
internal sealed class AboutForm : Form
{
    private IContainer components;
    private TableLayoutPanel copyToClipboard_TableLayoutPanel;
    private TextBox diagnosticInformation_TextBox;
    private Button close_Button;
    private PictureBox copyToClipboard_PictureBox;
    private LinkLabel onlineHelp_LinkLabel;

    #region Constructor
    /// <summary>
    /// Constructs a diagnostic form.
    /// </summary>
    /// <param name="oscillo">A pointer to the oscilloscope device driver if currently loaded.</param>
    /// <param name="awg">A pointer to the function generator device driver if currently loaded.</param>
    public AboutForm(IConverter oscillo, IConverter awg)
    {
        ////////// Used by the Windows Forms designer
        this.InitializeComponent();

        ////////// Remove and replace image
        this.copyToClipboard_PictureBox.Image = AppResources.GetImage("CopyToClipboard");

        ////////// Necessary for HELP to work
        this.KeyPreview = true;

        ////////// Resize the form accordingly
        var preferred_button = this.copyToClipboard_PictureBox.PreferredSize;
        var preferred_form = this.copyToClipboard_TableLayoutPanel.PreferredSize;
        // Width comes from the picture box alone and height from the whole table, so the dialog is
        // as wide as the image and as tall as all rows. This runs after the new image is set, so
        // the image measured is the new one.
        this.ClientSize = new Size(preferred_button.Width, preferred_form.Height);

        ////////// Define diagnostic information
        this.DefineDiagnosticInformation(oscillo, awg);
    }
    #endregion

    #region Build Version
    /// <summary>
    /// Gets the build version.
    /// </summary>
    /// <returns>A version string.</returns>
    private static string BuildVersion()
    {
        // ProductVersion can carry build metadata after a '+', which is dropped: "2.1.0+abc123"
        // gives "2.1.0". With no '+' the whole string is kept.
        string[] version = Application.ProductVersion.Split('+');

        return string.Format(CultureInfo.InvariantCulture, version[0]);
    }
    #endregion

    #region Application Title
    /// <summary>
    /// Returns the application title.
    /// </summary>
    /// <returns>An application title.</returns>
    private static string ApplicationTitle()
    {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
        if (attributes.Length > 0)
        {
            return ((AssemblyDescriptionAttribute)attributes[0]).Description;
        }

        return string.Empty;
    }
    #endregion

    #region Application Product
    /// <summary>
    /// Returns the application product.
    /// </summary>
    /// <returns>An application product.</returns>
    private static string ApplicationProduct()
    {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes.Length > 0)
        {
            return ((AssemblyProductAttribute)attributes[0]).Product;
        }

        return string.Empty;
    }
    #endregion

    #region Application Copyright
    /// <summary>
    /// Returns the application copyright.
    /// </summary>
    /// <returns>An application copyright.</returns>
    private static string ApplicationCopyright()
    {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (attributes.Length > 0)
        {
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }

        return string.Empty;
    }
    #endregion

    #region IsInputKey Override
    protected override bool IsInputKey(Keys keyData)
    {
        // Escape counts as an input key, so it reaches the key events instead of being handled as
        // a dialog key.
        if (keyData == Keys.Escape)
        {
            return true;
        }
        
        return base.IsInputKey(keyData);
    }
    #endregion

    #region Define Diagnostic Information
    /// <summary>
    /// Opens the help system.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Link label link clicked event information.</param>
    private void onlineHelp_LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        HellCatHelp.ShowHelp(this, HelpNavigator.TableOfContents, "Diagnostic/Help/Help.htm");
    }

    /// <summary>
    /// Sets the form title and fills in the diagnostic information text.
    /// </summary>
    /// <param name="oscillo">A pointer to the oscilloscope device driver if currently loaded.</param>
    /// <param name="awg">A pointer to the function generator device driver if currently loaded.</param>
    private void DefineDiagnosticInformation(IConverter oscillo, IConverter awg)
    {
        ////////// Retrieve from language resource file
        var productName = AppResources.GetString("SoftwareName", true, false);
        // A name missing from the language file comes back as null. The feature value, or a
        // localized default, is used instead.
        if (productName is null)
        {
            productName = FeaturesLookup.GetInstance().GetFeature<string>("SoftwareName", Resources.LocalizedString003());
        }

        /////////
        var sb = new StringBuilder();

        /////////
        for (int i = 0; i < 6; i++)
        {
            // The cases run once each, in order 0 to 5, so the case numbers fix the order of the
            // lines. Case 0 only sets the title and adds no text.
            switch (i)
            {
                ///////// Form Title
                case 0:
                    {
                        this.Text = Resources.LocalizedString006() + " Version: " + productName;

                        break;
                    }

                ///////// Program Name & Title
                case 1:
                    {
                        sb.AppendLine($"{ApplicationProduct()}{StringResources.GetString(38487)}{ApplicationTitle()}");

                        break;
                    }

                ///////// Application Copyright
                case 2:
                    {
                        sb.AppendLine(ApplicationCopyright());

                        break;
                    }

                ///////// Program Version
                case 3:
                    {
                        sb.AppendLine($"{Resources.LocalizedString071()} {BuildVersion()}");

                        break;
                    }

                ///////// 32 OR 64 Bit Application
                case 4:
                    {
                        // This reports the process, not the operating system: a 32-bit build
                        // running on 64-bit Windows shows 32-Bit.
                        sb.AppendLine($"{Resources.LocalizedString160()} {((Environment.Is64BitProcess == true) ? "64-Bit" : "32-Bit")}");

                        break;
                    }

                ///////// Driver Heading
                case 5:
                    {
                        // A blank line sets the driver heading apart. The heading itself is ended
                        // by the AppendLine that follows it.
                        sb.AppendLine();
                        sb.Append($"{Resources.LocalizedString026()}{StringResources.GetString(38650)}");
                        sb.AppendLine();

                        break;
                    }
            }
        }

        ///////// Driver Versions
        try
        {
            // Each driver line has its own try. The whole string is built before AppendLine, so a
            // driver whose name or version can't be read adds no partial line and doesn't stop the
            // others.
            sb.AppendLine($" Version: {PS3000.DriverFilename}{StringResources.GetString(38726)}{PS3000.Version}{StringResources.GetString(38769)}");
        }
        catch
        {
        }

        try
        {
            sb.AppendLine($" Version: {PS4000.DriverFilename}{StringResources.GetString(38726)}{PS4000.Version}{StringResources.GetString(38769)}");
        }
        catch
        {
        }

        try
        {
            sb.AppendLine($" Version: {PS4000A.DriverFilename}{StringResources.GetString(38726)}{PS4000A.Version}{StringResources.GetString(38769)}");
        }
        catch
        {
        }

        /////////
        this.diagnosticInformation_TextBox.Text = sb.ToString();
    }
    #endregion

    #region Windows Form Designer
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // Only managed disposal touches components, and only when one exists.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutForm));
        this.copyToClipboard_TableLayoutPanel = new TableLayoutPanel();
        this.diagnosticInformation_TextBox = new TextBox();
        this.close_Button = new Button();
        this.copyToClipboard_PictureBox = new PictureBox();
        this.onlineHelp_LinkLabel = new LinkLabel();
        this.copyToClipboard_TableLayoutPanel.SuspendLayout();
        ((ISupportInitialize)this.copyToClipboard_PictureBox).BeginInit();
        this.SuspendLayout();
        //
        // copyToClipboard_TableLayoutPanel
        //
        resources.ApplyResources(this.copyToClipboard_TableLayoutPanel, StringResources.GetString(37188));
        this.copyToClipboard_TableLayoutPanel.Controls.Add(this.diagnosticInformation_TextBox, 0, 1);
        this.copyToClipboard_TableLayoutPanel.Controls.Add(this.close_Button, 0, 3);
        this.copyToClipboard_TableLayoutPanel.Controls.Add(this.copyToClipboard_PictureBox, 0, 0);
        this.copyToClipboard_TableLayoutPanel.Controls.Add(this.onlineHelp_LinkLabel, 0, 2);
        this.copyToClipboard_TableLayoutPanel.Name = StringResources.GetString(37188);
        //
        // diagnosticInformation_TextBox
        //
        this.diagnosticInformation_TextBox.BackColor = SystemColors.Window;
        resources.ApplyResources(this.diagnosticInformation_TextBox, StringResources.GetString(37222));
        this.diagnosticInformation_TextBox.Name = StringResources.GetString(37222);
        this.diagnosticInformation_TextBox.ReadOnly = true;
        this.diagnosticInformation_TextBox.TabStop = false;
        //
        // close_Button
        //
        resources.ApplyResources(this.close_Button, StringResources.GetString(37243));
        this.close_Button.BackColor = Color.FromArgb(IntConstants.aif(12), IntConstants.aif(13), IntConstants.aif(14));
        this.close_Button.DialogResult = DialogResult.Cancel;
        this.close_Button.Name = StringResources.GetString(37243);
        this.close_Button.Text = Resources.LocalizedString051();
        this.close_Button.UseVisualStyleBackColor = false;
        //
        // copyToClipboard_PictureBox
        //
        resources.ApplyResources(this.copyToClipboard_PictureBox, StringResources.GetString(37122));
        this.copyToClipboard_PictureBox.Name = StringResources.GetString(37122);
        this.copyToClipboard_PictureBox.TabStop = false;
        //
        // onlineHelp_LinkLabel
        //
        resources.ApplyResources(this.onlineHelp_LinkLabel, StringResources.GetString(37141));
        this.onlineHelp_LinkLabel.Name = StringResources.GetString(37141);
        this.onlineHelp_LinkLabel.TabStop = true;
        this.onlineHelp_LinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.onlineHelp_LinkLabel_LinkClicked);
        //
        // AboutForm
        //
        this.AcceptButton = this.close_Button;
        resources.ApplyResources(this, StringResources.GetString(37156));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(IntConstants.aif(15), IntConstants.aif(16), IntConstants.aif(17));
        this.Controls.Add(this.copyToClipboard_TableLayoutPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringResources.GetString(37332);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.copyToClipboard_TableLayoutPanel.ResumeLayout(false);
        this.copyToClipboard_TableLayoutPanel.PerformLayout();
        ((ISupportInitialize)this.copyToClipboard_PictureBox).EndInit();
        this.ResumeLayout(false);
    }
    #endregion
}
