/*
 * Stores a starter-test capture (capture time, event log, battery voltage and current signals) in
 * a versioned binary format and hosts it as a plug-in form. When the capture controller reports
 * signals, the form puts them into the shared args object, runs the analyser, appends the result
 * to the event log and shows the traces and a pass/fail label. Saving writes that args object
 * through the serializer. Loading replaces it with what was read back and reruns the analyser to
 * refresh the display. Writing always produces format 1.0, and reading accepts only major 1, minor
 * 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Signals;
using StarterTest.Analyser;
using ICSharpCode.SharpZipLib;
using QuavoRix;
using Velbebex.Devices;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Properties;

internal static class StarterTestSerializer
{
	/// <summary>
	/// ReadArgs throws for any stream whose header differs from this text, after skipping an
	/// optional host prefix.
	/// </summary>
	private const string FileTypeString = "Zalnodex AT Starter Test 2.1";

	private static readonly CompositeFormat CouldNotLoadFromStreamFormat = CompositeFormat.Parse(Resources.CouldNotLoadFromStream);
	private static readonly CompositeFormat FileVersionNotSupportedFormat = CompositeFormat.Parse(Resources.Message_FileVersionNotSupport);

	// This one is for HellCat
	public static StarterTestArgs ReadArgs(BinaryReader binaryReader)
	{
		StarterTestArgs starterTestArgs = null;

		// File type text
		string s = binaryReader.ReadString();
		// A host wrapper may come before the plug-in header. If the first string starts with the
		// host prefix, it is skipped and the next string is read as the real header. Only the
		// "HellCatBinaryFile3" form has extra fields to consume first: two ints, then a count of
		// string pairs.
		if (s.StartsWith(MetaFileFormat.FormatStringWithoutVersion, StringComparison.Ordinal))
		{
			if (s == "HellCatBinaryFile3")
			{
				binaryReader.ReadInt32();   // versionMajorOfPlugin
				binaryReader.ReadInt32();   // versionMinorOfPlugin
				int numberOfValuesFromHost = binaryReader.ReadInt32();
				for (int indexOfValuesFromHost = 0; indexOfValuesFromHost < numberOfValuesFromHost; indexOfValuesFromHost++)
				{
					binaryReader.ReadString();
					binaryReader.ReadString();
				}
			}

			s = binaryReader.ReadString();
		}
		if (s != FileTypeString)
		{
			throw new StreamDecodingException(string.Format(CultureInfo.InvariantCulture, CouldNotLoadFromStreamFormat, FileTypeString));
		}

		// Format version number
		int fileVersionMajor = binaryReader.ReadInt32();

		// Format version number
		int fileVersionMinor = binaryReader.ReadInt32();

		// Only major version 1 is understood here; the minor version is checked inside
		// StarterTestArgsRead.
		switch (fileVersionMajor)
		{
			case 1:
				{
					starterTestArgs = StarterTestArgsRead(binaryReader, fileVersionMajor, fileVersionMinor);
				}
				break;
			default:
				throw new FileVersionNotSupportedException(string.Format(CultureInfo.InvariantCulture, FileVersionNotSupportedFormat, fileVersionMajor, fileVersionMinor));
		}
		return starterTestArgs;
	}

	// This one is for here and future files.
	public static void WriteArgs(BinaryWriter binaryWriter, StarterTestArgs starterTestArgs)
	{
		// These must stay in step with StarterTestArgsRead, which rejects any minor version above
		// 0. Raising the minor here would make newly saved files unreadable by this reader.
		const int FormatVersionMajor = 1;
		const int FormatVersionMinor = 0;
		// File type text
		binaryWriter.Write(FileTypeString);

		// Format version number
		binaryWriter.Write(FormatVersionMajor);

		// Format version number
		binaryWriter.Write(FormatVersionMinor);

		// Date/Time
		binaryWriter.Write(starterTestArgs.CaptureTime.ToBinary());

		// EventLog
		binaryWriter.Write(starterTestArgs.EventLog.Count);
		// The order written here (time, log count, log lines, voltage, current) must match the
		// order StarterTestArgsRead reads in.
		for (int index = 0; index < starterTestArgs.EventLog.Count; index++)
		{
			binaryWriter.Write(starterTestArgs.EventLog[index]);
		}

		// Voltage
		if (starterTestArgs.BatteryVoltage != null)
		{
			starterTestArgs.BatteryVoltage.Save(binaryWriter);
		}
		else
		{
			// A missing signal is still written as a placeholder, so the stream always holds a
			// voltage record and a current record at fixed positions. On reading, a signal with
			// null or zero-length data becomes null again.
			new SignalS(0).Save(binaryWriter);
		}

		// Current
		if (starterTestArgs.BatteryCurrent != null)
		{
			starterTestArgs.BatteryCurrent.Save(binaryWriter);
		}
		else
		{
			new SignalS(0).Save(binaryWriter);
		}
	}

	private static StarterTestArgs StarterTestArgsRead(BinaryReader binaryReader, int fileVersionMajor, int fileVersionMinor)
	{
		StarterTestArgs starterTestArgs;
		// Any 1.x file with a minor version above 0 is refused here rather than being read with
		// the wrong layout.
		if (fileVersionMinor > 0)
		{
			throw new FileVersionNotSupportedException(string.Format(CultureInfo.InvariantCulture, FileVersionNotSupportedFormat, fileVersionMajor, fileVersionMinor));
		}

		starterTestArgs = new StarterTestArgs();

		// Date/Time
		starterTestArgs.CaptureTime = DateTime.FromBinary(binaryReader.ReadInt64());

		// EventLog
		int numberOfEventLogLines = binaryReader.ReadInt32();
		for (int k = 0; k < numberOfEventLogLines; k++)
		{
			starterTestArgs.EventLog.Add(binaryReader.ReadString());
		}

		// Voltage
		starterTestArgs.BatteryVoltage = SignalF.Convert(Signal.LoadOne(binaryReader));
		// Empty or null data is mapped to a null property, which Display and HasCapturedData both
		// treat as no signal.
		if (starterTestArgs.BatteryVoltage.Data == null || starterTestArgs.BatteryVoltage.Data.Length == 0)
		{
			starterTestArgs.BatteryVoltage = null;
		}

		// Current
		starterTestArgs.BatteryCurrent = SignalF.Convert(Signal.LoadOne(binaryReader));
		if (starterTestArgs.BatteryCurrent.Data == null || starterTestArgs.BatteryCurrent.Data.Length == 0)
		{
			starterTestArgs.BatteryCurrent = null;
		}

		return starterTestArgs;
	}

}

namespace StarterTest
{
	public class StarterTestForm : HellCatPlugIn
  {

    // Objects
    private readonly CaptureController _captureController;
    /// <summary>
    /// Shared state for the form. Each capture updates it in place, loading replaces it wholesale,
    /// and saving and HasCapturedData read it.
    /// </summary>
    private StarterTestArgs _starterTestArgs;

    #region Winforms stuff

    private IContainer components = null;
		private SignalScopeView channelControl;
		private Button buttonDump;
		private Label labelResult;
		public StarterTestForm(HellCatPlugInDescriptor plugInDescriptor, Property<IConverter> virtualScopeProperty) :
			base(plugInDescriptor, virtualScopeProperty)
		{
			InitializeComponent();
			_starterTestArgs = new StarterTestArgs();
			{
				_captureController = new CaptureController(ParentForm);
				// This handler is the only place where live captures put signals into
				// _starterTestArgs.
				_captureController.AddHandler(CaptureController_SignalsCaptured);
			}
		}
		public override void StopCollectingAsConnectedProbesHaveChanged()
		{
			// Nothing to stop
		}
		private void CaptureController_SignalsCaptured(SignalF batteryVoltage, SignalF batteryCurrent)
		{
			// The signals must be stored before analysis, because the analyser reads them from the
			// args object.
			_starterTestArgs.SetSignals(batteryVoltage, batteryCurrent);

			{
				StarterTestAnalyser starterTestAnalyser = new StarterTestAnalyser();
				StarterTestResult starterTestResult = starterTestAnalyser.Run(_starterTestArgs);
				// The result line is added after analysis, so a later save includes it. Loading
				// reruns the analysis without adding another line.
				_starterTestArgs.EventLog.Add(StringResolver.GetString(19772) + starterTestResult.ToString());
				Display(_starterTestArgs, starterTestResult);
			}
			// Re-enables the button that button_Click disabled, so a new capture can start only
			// after the previous one has delivered its signals.
			this.buttonDump.Enabled = true;
		}
		private void Display(StarterTestArgs starterTestArgs, StarterTestResult starterTestResult)
		{
			// Traces are drawn only when both signals exist, but the result label is updated
			// either way.
			if (starterTestArgs.BatteryVoltage != null && starterTestArgs.BatteryCurrent != null)
			{
				channelControl.ConfigureChannels(starterTestArgs.BatteryVoltage, starterTestArgs.BatteryCurrent);
			}
			// Every result other than Passed is shown in red.
			labelResult.ForeColor = starterTestResult == StarterTestResult.Passed ? Color.Green : Color.Red;
			labelResult.Text = starterTestResult.ToString();
		}
		private void button_Click(object sender, EventArgs e)
		{
			_captureController.Start(DataTables.GetDouble(0), ParentForm);
			// Stays disabled until CaptureController_SignalsCaptured enables it again.
			this.buttonDump.Enabled = false;
		}
		/// <inheritdoc />
		protected override void Dispose(bool disposing)
    {
			if (disposing)
      {
        // The capture controller is disposed here together with the designer components.
        _captureController?.Dispose();
				components?.Dispose();
			}
      base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
      this.buttonDump = new System.Windows.Forms.Button();
			this.labelResult = new System.Windows.Forms.Label();
			this.channelControl = new SignalScopeView();
      this.SuspendLayout();
      // 
      // buttonDump
      // 
      this.buttonDump.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      this.buttonDump.Location = new System.Drawing.Point(303, 3);
      this.buttonDump.Name = "buttonDump";
      this.buttonDump.Size = new System.Drawing.Size(75, 23);
      this.buttonDump.TabIndex = 1;
      this.buttonDump.Text = "&Dump";
      this.buttonDump.UseVisualStyleBackColor = true;
      this.buttonDump.Click += new System.EventHandler(this.button_Click);
      // 
      // labelResult
      // 
      this.labelResult.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      this.labelResult.AutoSize = true;
      this.labelResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelResult.Location = new System.Drawing.Point(3, 7);
      this.labelResult.Name = "labelResult";
      this.labelResult.Size = new System.Drawing.Size(96, 29);
      this.labelResult.TabIndex = 2;
      this.labelResult.Text = "Starter";
      // 
      // channelControl
      // 
      this.channelControl.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.channelControl.AutoScale = false;
			this.channelControl.AutoScaleX = false;
			this.channelControl.AutoScaleY = false;
			this.channelControl.BackColor = SystemColors.Window;
			this.channelControl.BorderStyle = BorderStyle.FixedSingle;
			this.channelControl.ChannelBackColor = Color.White;
			this.channelControl.SetChannelIndex(0);
			this.channelControl.SetLayouts(ChannelLayouts.Seperate);
			this.channelControl.GridVisible = true;
			this.channelControl.Location = new System.Drawing.Point(3, 45);
			this.channelControl.MasterYAxis = 0;
			this.channelControl.MouseMode = MouseModes.Information;
			this.channelControl.MouseZooming = ScrollBars.None;
			this.channelControl.Name = "channelControl";
			this.channelControl.Padding = new Padding(0);
			this.channelControl.SetRange(null);
			this.channelControl.ShowXAxis = true;
			this.channelControl.ShowYAxis = false;
			this.channelControl.Signal = null;
			this.channelControl.Size = new Size(375, 293);
			this.channelControl.TabIndex = 0;
			this.channelControl.Text = "channelControl";
			this.channelControl.XAxisColor = SystemColors.ControlText;
			// 
			// StarterTestForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelResult);
			this.Controls.Add(this.buttonDump);
			this.Controls.Add(this.channelControl);
			this.Name = "StarterTestForm";
      this.Size = new System.Drawing.Size(380, 340);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion


    #region HellCat PlugIn API

    /// <inheritdoc />
    public override Control Control => this;

    /// <inheritdoc />
    public override bool ActiveScopePropertySupported => true;

    /// <inheritdoc />
    public override bool LoadAndSaveSupported => true;

    /// <inheritdoc />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override IConverter ActiveScope
    {
      set
      {
        // The converter is only forwarded; the capture controller uses it for later captures.
        _captureController.SetConverter(value);
      }
    }

    /// <inheritdoc />
    public override bool HasCapturedData => _starterTestArgs != null && _starterTestArgs.BatteryVoltage != null;

    #endregion

    public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, Dictionary<string, byte[]> filesToEmbed)
    {
      ArgumentNullException.ThrowIfNull(binaryWriter, nameof(binaryWriter));

			// Write Plug-In file type and version
			// The Plug-Ins are free to interpret the content in any way.
			StarterTestSerializer.WriteArgs(binaryWriter, _starterTestArgs);
			return SavePdDataFileResult.OkStop;
    }
    public override void LoadFromBinaryReader(BinaryReader br, Version fileVersion, AppendedFileDataReader appendedFileDataReader,
      string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
    {
      ArgumentNullException.ThrowIfNull(br, nameof(br));

			// Read Plug-In file type and version
			// The Plug-Ins are free to interpret the content in any way.
			_starterTestArgs = StarterTestSerializer.ReadArgs(br);
			{
				// The result is not stored in the file but recomputed from the loaded signals. The
				// event log read from the file is left unchanged.
				StarterTestAnalyser starterTestAnalyser = new StarterTestAnalyser();
				StarterTestResult starterTestResult = starterTestAnalyser.Run(_starterTestArgs);
				Display(_starterTestArgs, starterTestResult);
			}
    }
  }
}
