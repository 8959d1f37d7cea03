/*
 * Builds the catalogue of NVH interface boxes and sensors for one box mode, then filters it down
 * to what that mode may offer. The constructor fills two lists once. GetSupportedInterfaces reads
 * Settings/NvhHardware.xml or falls back to four built-in interfaces. GetSupportedSensors merges
 * sensors from Settings/SupportedSensors.xml over a built-in list. GetAvailableNvhInterfaceBoxes
 * and GetAvailableSensors pass every entry they return through DeepCopy rather than handing out
 * the cached objects, while the static Is…Available checks use no instance state.
 */
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using MelnoZa.Common.Interfaces;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public class SensorInterface
{
    /// <summary>
    /// Parsed once when the type initializes; each format is later filled with a single argument, a
    /// number for interface labels and a base name for sensor labels.
    /// </summary>
    private static readonly CompositeFormat InterfaceNumeric = CompositeFormat.Parse(Properties.Resources.SensorInterface_Interface);
    private static readonly CompositeFormat AccelCompatibleFormat = CompositeFormat.Parse(Properties.Resources.SensorInterface_Accelerometer);
    private static readonly CompositeFormat MicrophoneCompatibleFormat = CompositeFormat.Parse(Properties.Resources.SensorInterface_Microphone);
   
    private readonly List<Interface> _supportedInterfaces;
    private readonly List<SensorInput> _supportedSensors;
    private readonly NvhBoxMode _mode;

    /// <summary>
    /// Both lists are built eagerly here, so each instance reads the XML resources again; the
    /// fallback interface path also builds its own sensor list internally.
    /// </summary>
    internal SensorInterface(NvhBoxMode mode, IConverter converter)
    {
        _mode = mode;
        _supportedInterfaces = GetSupportedInterfaces(mode, converter);
        _supportedSensors = GetSupportedSensors();
    }

    /// <summary>
    /// Reads supported NVH Interface Devices from the list.
    /// </summary>
    /// <returns></returns>
    public static List<Interface> GetSupportedInterfaces(NvhBoxMode nvhBoxMode, IConverter converter)
	{
		List<Interface> interfaces = [];
		try
		{
			// A missing resource gives null and drops to the built-in fallback below, as does an
			// ArgumentException. Interfaces read from the file are returned without
			// XyzAxesEnabledStates; only the fallback path calls AxesCreator.
			if (AppResources.GetResourceStream(@"Settings/NvhHardware.xml", isShared: true) is Stream stream)
			{
				using (stream)
				{
					foreach (XElement item in from node in XDocument.Load(stream).Descendants("Device")
						select node)
					{
						// Single throws an uncaught InvalidOperationException when a Device has no
						// Name or NumberOfSignalPaths, or more than one, because Descendants also
						// searches nested elements; a non-numeric count throws an uncaught
						// FormatException.
						XElement xname = item.Descendants("Name").Single();
						XElement xcount = item.Descendants("NumberOfSignalPaths").Single();
						XElement xdisplay = item.Descendants("DisplayName").SingleOrDefault();
						Interface nvhInterface = new()
						{
							Name = xname.Value,
							HardwareOutputCount = Convert.ToInt32(xcount.Value, CultureInfo.InvariantCulture),
						};
						if (xdisplay != null)
						{
							nvhInterface.DisplayName = string.Format(CultureInfo.CurrentCulture, InterfaceNumeric, xdisplay.Value);
						}

						interfaces.Add(nvhInterface);
					}

					return interfaces;
				}
			}
		}
		catch (ArgumentException)
		{
		}

		int interfaceCount = 4;
		List<Interface> newList = new(interfaceCount);
		// SetCount grows the list to four empty slots so the span can fill them by index; the span
		// is only valid while the list is not resized.
		CollectionsMarshal.SetCount(newList, interfaceCount);
		Span<Interface> view = CollectionsMarshal.AsSpan(newList);

		view[0] = new Interface
		{
			Name = "DetectableRange",
			DisplayName = string.Format(CultureInfo.CurrentCulture, InterfaceNumeric, 1),
			HardwareOutputCount = 1,
		};
		
		view[1] = new Interface
		{
			Name = "Sensor Interface 1",
			DisplayName = string.Format(CultureInfo.CurrentCulture, InterfaceNumeric, 7),
			HardwareOutputCount = 6,
		};

		view[2] = new Interface
		{
			Name = "Ta144Scale",
			DisplayName = "Ta144Scale",
			HardwareOutputCount = 1,
		};
		
		view[3] = new Interface
		{
			Name = "Ta144Max Value",
			DisplayName = "Ta144Max Value",
			HardwareOutputCount = 1,
		};

        interfaces = newList;

        List<SensorInput> supportedSensors = GetSupportedSensors();
        // Both numbered interfaces get axes for the first merged sensor. The first XML entry is
        // inserted at index 0 when its name is new, so that sensor can come from the file rather
        // than the built-in list.
        interfaces[0].XyzAxesEnabledStates = new AxesCreator(nvhBoxMode, converter).CreateAxes(interfaces[0], supportedSensors.First());
        interfaces[1].XyzAxesEnabledStates = new AxesCreator(nvhBoxMode, converter).CreateAxes(interfaces[1], supportedSensors.First());

        var ta144Interface = interfaces[2];
        // Single throws unless exactly one merged sensor carries this name; the built-in list
        // provides it.
        SensorInput inputSensor = supportedSensors.Single(x => x.Name == "Microphone TA-144");

		AxesCreator axesCreator = new(nvhBoxMode, converter);
        ta144Interface.XyzAxesEnabledStates = axesCreator.CreateAxes(interfaces[2], inputSensor);

        return interfaces;
	}

    /// <summary>
    /// Reads supported Sensors from various sources
    /// </summary>
    /// <returns></returns>
    public static List<SensorInput> GetSupportedSensors()
    {
        var supportedSensors = ReadSensorsFromXmlFile();
        var sensorInputs = GetHardCodedSensorData();

        // A null result means the file was missing or unreadable, and the built-in sensors are
        // returned unchanged.
        if (supportedSensors != null)
        {
            AddSensorsIfAbsent(sensorInputs, supportedSensors);
        }

        return sensorInputs;
    }

	/// <summary>
	/// Checks if a three axis sensor can be used with an interface that has more than one output.
	/// </summary>
	public static bool IsThreeAxisAvailable(Interface nvhSensorInterfaceDevice, SensorInput inputSensor)
	{
		// A null interface makes the lifted comparison false instead of throwing; a three-axis
		// sensor on an interface with HardwareOutputCount 1 gives false, and with 6 gives true.
		if (inputSensor is not null && inputSensor.ThreeAxis && nvhSensorInterfaceDevice?.HardwareOutputCount > 1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks if a sensor is triaxial for the selected interface.
	/// </summary>
	public static bool IsTriaxialAvailable(Interface nvhSensorInterfaceDevice, SensorInput inputSensor)
	{
		// The interface is only null-checked; its properties play no part in the answer.
		if (nvhSensorInterfaceDevice is not null && inputSensor is not null)
		{
			return inputSensor.TriAxial;
		}

		return false;
	}

	/// <summary>
	/// Checks if a sensor is compatible with the BNC+ microphone
	/// </summary>
	public static bool IsBncPlusMicrophoneAvailable(Interface nvhSensorInterfaceDevice, SensorInput inputSensor)
	{
		if (nvhSensorInterfaceDevice is not null && inputSensor is not null)
		{
			return inputSensor.IsBncPlusMicrophone;
		}

		return false;
	}

	/// <summary>
	/// Gets all interfaces that are considered applicable to the given mode.
	/// </summary>
	/// <returns></returns>
	public List<Interface> GetAvailableNvhInterfaceBoxes()
	{
		// Every arm is a lazy query except the microphone arm, where the array and its First call
		// run at once and throw if no name contains Ta144Max Value. With file-loaded interfaces,
		// names come from the XML, so the accelerometer arm may yield an empty list.
		IEnumerable<Interface> knownBoxes = _mode switch
		{
			NvhBoxMode.AccelCompatibleMode =>
				_supportedInterfaces
					.Where(x => x.Name == "DetectableRange")
					.Select(x => x.DeepCopy()), // Deep copy is added here to prevent instantiation issue related to XYZ axes.
			
			NvhBoxMode.MicrophoneCompatibleMode =>
				new[] { _supportedInterfaces.First(x => x.Name.Contains("Ta144Max Value")).DeepCopy() }
					.Where(x => x.Name != "Ta144Scale"),
			
			_ =>
				_supportedInterfaces
					.Select(x => x.DeepCopy())
					.Where(x => x.Name != "Ta144Scale")
		};
		
		// Ta144 mode falls into the default arm above, but that query is never enumerated because
		// this return replaces it; First throws if no interface is named Ta144Scale.
		if (_mode == NvhBoxMode.Ta144CompatibleMode)
		{
			return [_supportedInterfaces.First(x => x.Name == "Ta144Scale").DeepCopy()];
		}

		// Give back only valid options for the given mode.
		return knownBoxes.Where(x => x.Name != "Internal Microphone Range").ToList();
	}

	/// <summary>
	/// Gets sensors for compatible with the given box type.
	/// </summary>
	public List<SensorInput> GetAvailableSensors(bool isIepeChannel)
	{
		IEnumerable<SensorInput> results;
		List<SensorInput> exclusions = [];
		
		// IEPE accelerometers are the whole result in accelerometer mode and the exclusion set in
		// every other mode.
		exclusions.AddRange(_supportedSensors
			.Where(x => x.SensorType() == SensorNumbers.IEPEAccelerometer)
			.Select(x => x.DeepCopy()));
		
		if (_mode == NvhBoxMode.AccelCompatibleMode)
		{
			results = exclusions;
		}
		else
		{
			if (_mode == NvhBoxMode.MicrophoneCompatibleMode)
			{
				// First throws when no sensor name contains this text.
				results = [_supportedSensors.First(x => x.Name.Contains("VELBEBEX SENSOR DMS210")).DeepCopy()];
			}
			else if (isIepeChannel)
			{
				results = _supportedSensors.Select(x => x.DeepCopy());
			}
			else
			{
				results = _supportedSensors.Where(x => !x.Name.Contains("BNC+ Microphone")).Select(x => x.DeepCopy());
			}

			// Except compares separately copied objects through SensorInput's Equals and
			// GetHashCode, so the IEPE accelerometers drop out only as far as those members treat
			// copies as equal; Except also removes duplicates.
			results = results.Except(exclusions);
		}
		
		// Exclude TA-144 as that is a default sensor.
		if (_mode != NvhBoxMode.Ta144CompatibleMode)
		{
			// In Ta144 mode the TA-144 sensor survives either channel branch above, because only
			// names containing BNC+ Microphone are filtered there.
			results = results.Where(x => x.SensorType() != SensorNumbers.CableTa144);
		}

		return results.ToList();
	}

	/// <summary>
	/// Entries from the file replace same-named base entries in place or are inserted at their own
	/// position in the file list. For base [X, Y, Z] and file [Y2 named Y, A]: Y is replaced at
	/// index 1, then A is inserted at 1, giving [X, A, Y2, Z].
	/// </summary>
	private static void AddSensorsIfAbsent(List<SensorInput> baseList, List<SensorInput> overrideList)
	{
		var c = 0;
		foreach (SensorInput input in overrideList)
		{
			// Matching uses the exact, already formatted name, so a file sensor whose formatted
			// name matches no built-in one is added rather than replacing.
			int index = baseList.FindIndex(x => x.Name == input.Name);
			if (index == -1)
			{
				baseList.Insert(c, input);
			}
			else if (!baseList[index].Equals(input))
			{
				baseList[index] = input;
			}

			c++;
		}
	}

	/// <summary>
	/// Seven sensors; five names come from the resource formats and two are fixed. The reference
	/// sensor's MinSampleRate is 1024 * 4 = 4096, and the TA-144 limits are converted from volts by
	/// SoundPressureConverter.
	/// </summary>
	private static List<SensorInput> GetHardCodedSensorData()
	{
		string standardSensor = string.Format(CultureInfo.CurrentCulture, AccelCompatibleFormat, "Three-axis");
		string bncMicrophoneName = string.Format(CultureInfo.CurrentCulture, AccelCompatibleFormat, "Internal");
		string bnc2MicLess = string.Format(CultureInfo.CurrentCulture, AccelCompatibleFormat, "Cabin");
		string igniterName = string.Format(CultureInfo.CurrentCulture, MicrophoneCompatibleFormat, "Three-axis");
		string microphoneName = string.Format(CultureInfo.CurrentCulture, MicrophoneCompatibleFormat, "Internal");
		
		return
		[
			new SensorInput
			{
				Name = standardSensor,
				Number = SensorNumbers.ThreeAxisAccelerometer,
				IsIepe = true,
				CabinMax = 5000,
				EngineMax = 0,
				ThreeAxisType = ThreeAxisType.SingleMultiplexedScopeChannel,
				SensorFrequencyResponse = 48,
				CalibrationValue = 2,
			},
			new SensorInput
			{
				Name = bncMicrophoneName,
				Number = SensorNumbers.BncPlusMicrophone,
				CabinMax = 5000,
				EngineMax = 0,
				ThreeAxisType = ThreeAxisType.SingleMultiplexedScopeChannel,
				SensorFrequencyResponse = 48,
				CalibrationValue = 2,
			},
			new SensorInput
			{
				Name = bnc2MicLess,
				Number = SensorNumbers.SingleAxisAccelerometer,
				CabinMax = 5000,
				EngineMax = 0,
				ThreeAxisType = ThreeAxisType.NotApplicable,
				SensorFrequencyResponse = 48,
				CalibrationValue = 3,
			},
			new SensorInput
			{
				Name = microphoneName,
				Number = SensorNumbers.Microphone,
				CabinMax = 30,
				EngineMax = 0,
				ThreeAxisType = ThreeAxisType.NotApplicable,
				SensorFrequencyResponse = 377,
				CalibrationValue = 100,
			},
			new SensorInput
			{
				Name = igniterName,
				Number = SensorNumbers.IEPEMicrophone,
				IsIepe = true,
				CabinMax = 5000,
				EngineMax = 0,
				ThreeAxisType = ThreeAxisType.NotApplicable,
				SensorFrequencyResponse = 377,
				CalibrationValue = 100,
			},
			new SensorInput
			{
				Name = "Reference sensor generic",
				Number = SensorNumbers.IEPEAccelerometer,
				CabinMax = 15.0,
				EngineMax = 60.0,
				ThreeAxisType = ThreeAxisType.NotApplicable,
				SensorFrequencyResponse = 48,
				MinSampleRate = 1024 * 4,
				CalibrationValue = 0.38
			},
			new SensorInput
			{
				Name = "Microphone TA-144",
				Number = SensorNumbers.CableTa144,
				CabinMax = SoundPressureConverter.ConvertTa144VoltsToPascals(330),
				EngineMax = SoundPressureConverter.ConvertTa144VoltsToPascals(0),
				ThreeAxisType = ThreeAxisType.NotApplicable,
				SensorFrequencyResponse = 377,
				CalibrationValue = 100
			},
		];
	}

	/// <summary>
	/// Attempts to load sensor definitions from additional xml files (like additional sensors to support).
	/// </summary>
	/// <returns></returns>
	private static List<SensorInput> ReadSensorsFromXmlFile()
	{
		try
		{
			if (AppResources.GetResourceStream(@"Settings/SupportedSensors.xml", isShared: true) is Stream stream)
			{
				using (stream)
				{
					using XmlReader reader = XmlReader.Create(stream);
					// A malformed file makes Deserialize throw an uncaught
					// InvalidOperationException; a valid list is renamed entry by entry through
					// CreateBncPlusMicrophone.
					return new XmlSerializer(typeof(List<SensorInput>)).Deserialize(reader) is List<SensorInput> deserializedObject ? deserializedObject.Select(x => CreateBncPlusMicrophone(x)).ToList() : null;
				}
			}
		}
		catch (ArgumentException)
		{
		}

		return null;
	}

	private static SensorInput CreateBncPlusMicrophone(SensorInput sensor)
	{
		var adjustedName = sensor.IsMicrophone
			? MicrophoneCompatibleFormat
			: AccelCompatibleFormat;

		// Split() breaks on whitespace, so a name of "DMS210 Rev B" gives "DMS210"; an empty or
		// leading-whitespace name gives an empty base.
		var baseName = sensor.Name.Split().First();
		string name = string.Format(CultureInfo.CurrentCulture, adjustedName, baseName);

		// Only the properties listed here are carried into the new sensor; any other property
		// keeps its default value.
		return new()
		{
			Name = name,
			Number = sensor.Number,
			IsIepe = sensor.IsIepe,
			CabinMax = sensor.CabinMax,
			EngineMax = sensor.EngineMax,
			ThreeAxisType = sensor.ThreeAxisType,
			SensorFrequencyResponse = sensor.SensorFrequencyResponse,
			MinSampleRate = sensor.MinSampleRate,
			CalibrationValue = sensor.CalibrationValue
		};
	}
}
