/*
 * Serialises a recorded measurement session to a BinaryWriter. WriteHistory writes a header made
 * of the application name and the format version, then the mounting-angle log text, the signal
 * history, the powertrain with its measurement count, the engine pulley values and the vibration
 * view. A reader must consume the fields in exactly this order.
 */
using MelnoZa.Common;

using BrivaVik.Units;

using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.History;
using System.Runtime.CompilerServices;

internal sealed class SignalHistoryWriter
{
	private readonly string thisAppName;
	private readonly BinaryWriter binaryWriter;

	/// <summary>
	/// Written into every header; GetFormatVersion exposes it to code that compares it against a
	/// file's stored version.
	/// </summary>
	private static readonly Version thisCodeFileFormatVersion = new Version(4, 45);

	public SignalHistoryWriter(BinaryWriter binaryWriter, string thisAppName)
	{
		ArgumentNullException.ThrowIfNull(binaryWriter, nameof(binaryWriter));

		this.binaryWriter = binaryWriter;
		this.thisAppName = thisAppName;
	}

	public void WriteHistory(ISignalHistorySavable capturesToSave, VibrationView vibrationView, IPowertrain powertrainUnderTest, int numberOfMeasurements, string mountingAngleGuidanceIncidentLogText, Dictionary<string, byte[]> previousCampaignArchiveArtifacts, ChannelsConfiguration<NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour> channelsConfiguration)
	{
		ArgumentNullException.ThrowIfNull(vibrationView, nameof(vibrationView));

		// The header comes first so a reader can check the application name and version before
		// parsing the rest.
		WriteHeader(thisCodeFileFormatVersion.Major, thisCodeFileFormatVersion.Minor);
		binaryWriter.Write(mountingAngleGuidanceIncidentLogText);
		SignalHistory.Save(capturesToSave, binaryWriter, previousCampaignArchiveArtifacts, channelsConfiguration);
		WritePowertrain(powertrainUnderTest, numberOfMeasurements);
		powertrainUnderTest.Engine.PulleyValues.WriteBinary(binaryWriter);
		vibrationView.Save(binaryWriter, previousCampaignArchiveArtifacts);
	}


	private void WriteHeader(int majorVersion, int minorVersion)
	{
		binaryWriter.Write(thisAppName);
		binaryWriter.Write(majorVersion);
		binaryWriter.Write(minorVersion);
	}

	public static Version GetFormatVersion() => thisCodeFileFormatVersion;

	private void WritePowertrain(IPowertrain? powertrain, int numberOfMeasurements)
	{
		// When the powertrain is null, the measurement count is left out too, so the reader needs
		// another way to tell whether this block is present.
		if (powertrain is not null)
		{
			powertrain.WriteBinary(binaryWriter);
			binaryWriter.Write(numberOfMeasurements);
		}
	}
}
