/*
 * Small extension helpers: exact-type checks for road-speed units, a minimum AES key-size check on
 * zip entries, and sensor and sample-rate accessors.
 */
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using ICSharpCode.SharpZipLib.Zip;
using MelnoZa.Common;
using QuavoRix;
using BrivaVik.Units;
using Signal = BrivaVik.Signals.Signal;
using TorleLia.BrivaVik.Core.Units;

namespace NoiseVibrationHarshness
{
	public static partial class ExtensionMethods
	{
		/// <summary>
		/// Compares exact runtime types, so a subclass of the kilometres-per-hour unit type returns
		/// false.
		/// </summary>
		public static bool AreKilometersPerHour(this UnitBase? unitBase) => unitBase is not null && unitBase.GetType() == typeofRoadSpeedUnitsKph;

		public static bool AreMilesPerHour(this UnitBase? unitBase) => unitBase is not null && unitBase.GetType() == typeofRoadSpeedUnitsMph;

		/// <summary>
		/// An entry passes only when ZipTools reports it as encrypted and its AES key size is at
		/// least 128 bits.
		/// </summary>
		public static bool IsEncryptedToASufficientStandard(this ZipEntry? zipEntry)
			=> zipEntry is not null && ZipTools.IsEncrypted(zipEntry) && zipEntry.AESKeySize >= requiredMinmumAES_KeySize;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static SensorNumbers SensorType(this Settings.HardwareConfiguration.Sensor.SensorInput value) => value.Number;

		/// <summary>
		/// ScaleX is the time between samples, so 0.0001 gives 10000 Hz; a ScaleX of zero yields
		/// infinity rather than an exception.
		/// </summary>
		public static double SampleRateInHz(this Signal signal) => 1.0 / signal.ScaleX;

		private const int requiredMinmumAES_KeySize = 128;

		/// <summary>
		/// Cached once so each unit check compares against a stored Type.
		/// </summary>
		private static readonly Type typeofRoadSpeedUnitsKph = TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph.GetType();
		private static readonly Type typeofRoadSpeedUnitsMph = TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Mph.GetType();
	}
}
