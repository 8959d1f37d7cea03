using System.Collections.Generic;

/// <summary>
/// The library's numeric constants, by id: <c>um</c> gives ints (and characters), <c>uo</c> floats, <c>up</c> doubles;
/// <c>GetInt</c> and <c>GetDouble</c> read the same ids as <c>um</c> and <c>up</c>.
/// </summary>
internal static class Constants
{
	private static readonly Dictionary<int, int> ints = new()
	{
		[0] = 0,
		[1] = 4,                  // arrow head size, pixels
		[2] = 1,
		[13] = ' ',               // blank characters trimmed from imported text
		[17] = '[',               // closed interval start
		[18] = ']',               // closed interval end
		[20] = short.MaxValue,    // sinc(0) of a short signal
		[22] = 10000,             // MAT-4 type digits: M000 ...
		[27] = int.MaxValue,      // sinc(0) of an int signal
		[29] = 10,                // ... 0P0, T
		[31] = 6,                 // length of a MAT-4 offset variable name: letter + "Start"
		[33] = '(',               // open interval start
		[34] = 'x',               // second letter of a MAT-4 x vector name
		[36] = ')',               // open interval end
		[42] = 10,                // shortest arrow with heads, pixels
		[47] = 'y',               // second letter of a MAT-4 sample vector name
		[48] = '}',
		[51] = '\t',              // tab is trimmed too; its code 9 is the length of letter + "Interval"
		[76] = 100,               // ... 00P0 ...
		[89] = 'v',               // save id of the velocity unit
		[90] = 'E',               // save id of the voltage unit
		[91] = 'Q',               // save id of the volume unit
		[92] = 1000,              // ... M000 ...
		[97] = '{',
		[98] = 'a',               // letter of the first signal in a MAT-4 file
		[100] = 64,               // alpha of the band markers
	};

	private static readonly Dictionary<int, float> floats = new()
	{
		[2] = 1f,
		[4] = 2f,
		[8] = float.NegativeInfinity,   // decades of the yocto prefix: (-inf, -21]
		[9] = -21f,
		[10] = 24f,                     // decades of the yotta prefix: [24, inf)
		[11] = float.PositiveInfinity,
	};

	private static readonly Dictionary<int, double> doubles = new()
	{
		[0] = 0.0,
		[1] = 2.0,
		[2] = 1.0,
		[3] = 1.0,
		[5] = short.MaxValue,
		[6] = 2.0 * System.Math.PI,
		[7] = 1.0 / short.MaxValue,
		[8] = int.MaxValue,
		[9] = 1.0 / int.MaxValue,
		[10] = 0.1,                     // largest relative period error accepted
		[11] = 1.0,
		[12] = 0.25,                    // part of a period within which a time is snapped to a sample
		[18] = double.PositiveInfinity,
		[55] = double.NegativeInfinity,
	};

	public static int um(int id) => ints[id];

	public static float uo(int id) => floats[id];

	public static double up(int id) => doubles[id];

	public static int GetInt(int id) => ints[id];

	public static double GetDouble(int id) => doubles[id];
}

/// <summary>
/// The library's message and name strings, by id.
/// </summary>
internal static class StringResources
{
	private static readonly Dictionary<int, string> strings = new()
	{
		[1721] = "The y axes can only be enumerated as a typed collection.",
		[2560] = " is not a single double value.",
		[2592] = "Offset variable of signal ",
		[2598] = "Start",
		[2637] = "Unknown MAT-4 variable ",
		[2666] = "Interval variable of signal ",
		[2677] = "Interval",
		[2718] = "Unsupported MAT-4 machine format ",
		[2722] = "str",
		[2765] = "MAT-4 x vectors are not supported.",
		[2772] = "Signal ",
		[2808] = "Unsupported MAT-4 sample type ",
		[4251] = "Cubic metre",
		[4255] = "m³",
		[4260] = "Volume",
		[4607] = "DataLength cannot be negative.",
		[6416] = "RemoveAt is not supported by the channel collection.",
		[6473] = "The channel indexer is not supported by the channel collection.",
		[6597] = "Insert is not supported by the channel collection.",
		[6647] = "IndexOf is not supported by the channel collection.",
		[6694] = "Clear is not supported by the channel collection.",
		[6778] = "Contains is not supported by the channel collection.",
		[6866] = "Add is not supported by the channel collection.",
		[6953] = "Remove is not supported by the channel collection.",
		[7024] = "Enumeration is not supported by the channel collection.",
		[7071] = "Count is not supported by the channel collection.",
		[7132] = "IsReadOnly is not supported by the channel collection.",
		[7355] = "Enumeration is not supported by the channel collection.",
		[8140] = "rangeX is outside the signal.",
		[8149] = "rangeX is outside the signal.",
		[8266] = "Cannot parse ",
		[8384] = "other",
		[8423] = "The ranges do not intersect.",
		[8493] = "other",
		[8560] = "The ranges do not touch.",
		[8596] = " from \"",
		[8598] = "The ranges do not touch.",
		[8657] = "\".",
		[8954] = ": low is above high.",
		[9160] = "a",
		[11013] = "start is outside the array.",
		[11098] = "end is outside the array.",
		[11214] = "end is outside the array.",
		[11256] = "start is outside the array.",
		[11280] = "end is outside the array.",
		[11320] = "start is outside the array.",
		[11388] = "[-12,-9)",
		[11516] = "[-3,0)",
		[11593] = "[18,21)",
		[11606] = "[15,18)",
		[11625] = "end is outside the array.",
		[11641] = "start is outside the array.",
		[11649] = "end is outside the array.",
		[11684] = "[6,9)",
		[11690] = "start is outside the array.",
		[11715] = "[3,6)",
		[11839] = "[12,15)",
		[11963] = "[-21,-18)",
		[11983] = "end is outside the array.",
		[11996] = "start is outside the array.",
		[12034] = "Metre per second",
		[12042] = "[0,3)",
		[12074] = "[9,12)",
		[12091] = "[-9,-6)",
		[12127] = "Volt",
		[12129] = "V",
		[12137] = "Voltage",
		[12147] = "[-18,-15)",
		[12165] = "Velocity",
		[12243] = "[21,24)",
		[12258] = "[-6,-3)",
		[12276] = "[-15,-12)",
		[12280] = "m/s",
		[12481] = "Invalid division in the layout string.",
		[13361] = "\t",
		[13363] = "\n",
		[13904] = "The signal must have a y scale of 1.",
		[14260] = "The signal must have a y offset of 0.",
		[15555] = " from \"",
		[15605] = "Cannot parse ",
		[15922] = "A byte range must lie within 0..255.",
		[15948] = "Range misformed: low is above high.",
		[16047] = "\".",
		[16087] = "r",
		[16174] = "The ranges do not intersect.",
		[16254] = "other",
		[16276] = "r",
		[16328] = "r",
		[16347] = "The ranges do not intersect.",
	};

	public static string GetString(int id) => strings[id];
}

/// <summary>
/// Save ids of units, written into signal files (one character each; no two units share one).
/// </summary>
internal static class UnitIds
{
	public const char IM_011 = 'm';   // length
	public const char IM_031 = 'k';   // mass
	public const char IM_102 = 'n';   // integer
	public const char IM_211 = 'C';   // electric charge
	public const char IM_221 = 'c';   // luminous intensity
	public const char IM_231 = 'N';   // inductance
	public const char IM_241 = 'W';   // magnetic flux
	public const char IS_020 = 'p';   // cycles per minute
	public const char IS_221 = 'f';   // hertz (the NVH options' default frequency unit 'f')
	public const char IS_222 = 'r';   // revolutions per minute
}

namespace BrivaVik
{
	/// <summary>
	/// Names and messages of the units and signals.
	/// </summary>
	internal static class Resources
	{
		public const string Mass = "Mass";
		public const string Length = "Length";
		public const string Intensity = "Luminous intensity";
		public const string ElectricCharge = "Electric charge";
		public const string Inductance = "Inductance";
		public const string MagneticFlux = "Magnetic flux";
		public const string Frequency_Name = "Frequency";
		public const string FrequencyRpm_Name = "Rotational speed";
		public const string FrequencyCpm_Name = "Cycles per minute";
		public const string Integer_Name = "Integer";
		public const string Integer_Symbol = "Integer";
		public const string FormattedUnit_Name = "(";
		public const string bracket_end = ")";
		public const string New_unit_0_was_not_a_frequency_unit = "New unit {0} was not a frequency unit";
		public const string Previous_unit_0_was_not_a_frequency_unit = "Previous unit {0} was not a frequency unit";
		public const string String_could_not_be_converted = "String could not be converted";
		public const string stringCannotGetYForXThatsOutsideOfRange = "Cannot get y for an x that is outside the range.";
		public const string stringCouldNotFindTheRequestedX = "Could not find the requested x.";
		public const string stringEndIsOutsideOfTheRangeOfData = "End is outside the range of the data.";
		public const string stringEndMustBeBiggerThanStart = "End must be bigger than start: ";
		public const string stringGivenArgumentIsOutsideOfTheSignalsRange = "The given argument is outside the signal's range.";
		public const string stringInitialCapacity = "initialCapacity";
		public const string stringInitialCapacityCannotBeNegative = "Initial capacity cannot be negative.";
		public const string stringSaveSignalTypeNotYetSupported = "Saving this signal type is not yet supported.";
		public const string stringStartIsOutsideOfTheRangeOfData = "Start is outside the range of the data.";
		public const string stringValues = " (start, end).";
		public const string stringXsAndYsMustHaveIdenticalLengths = "The x and y arrays must have identical lengths.";
	}

	/// <summary>
	/// Messages of the controls.
	/// </summary>
	internal static class Strings
	{
		public const string BrivaVik_Controls_Axis_IllegalOrientation = "Illegal axis orientation.";
		public const string BrivaVik_Controls_Axis_MeasureString = "-0.000e-00";
		public const string BrivaVik_Controls_Axis_Range_NullValue = "The axis range cannot be null.";
	}
}
