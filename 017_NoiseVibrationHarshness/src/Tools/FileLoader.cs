/*
 * Picks the signal-history loader that matches a file's stored minor version.
 */
using System.IO;
using MelnoZa.Common;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using BrivaVik.Units;

namespace NoiseVibrationHarshness
{
	public static class FileLoader
	{
		public static SignalHistory LoadSignalHistory(VibrationSettings vibrationSettings, BinaryReader fileReader, int minorVersion, ITachController tachController, UnitBase roadSpeedUnits, AppendedFileDataReader appendedFileDataReader)
		{
			// Minor versions below 5 use the older layout, which has no appended file data; later
			// versions pass the minor version on.
			if (minorVersion < 5)
				return SignalHistory.LoadV2(fileReader, vibrationSettings, tachController, roadSpeedUnits);
			else
				return SignalHistory.LoadV3(fileReader, minorVersion, vibrationSettings, tachController, roadSpeedUnits, appendedFileDataReader);
		}
	}
}
