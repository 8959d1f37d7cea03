using System;
using System.Collections.Generic;
using System.Management;

namespace Velbebex.Windows.Management;

/// <summary>
///   Represents a processor.
/// </summary>
public class Processor
{
   /// <summary>
   /// Every property reads from this object on each access; nothing is cached in this class. Casts
   /// to uint, ushort or bool throw NullReferenceException when WMI reports the property as null.
   /// String casts return null in that case, and PowerManagementCapabilities returns a null
   /// sequence. InstallDate is the exception among value types: anything that is not a string,
   /// including null, gives default(DateTime) instead of throwing. Enum properties first unbox to
   /// ushort and then convert. Unboxing a boxed ushort straight to an enum whose underlying type
   /// differs throws InvalidCastException, so the two-step cast works whatever the enum's
   /// underlying type is. VoltageCaps combines the bits listed in its remarks: for example, 3
   /// (binary 000011) means both 5V and 3.3V are supported.
   /// </summary>
   private readonly ManagementObject _managementObject;

   /// <summary>
   ///   Initializes a new instance of the <see cref="Processor" /> class.
   /// </summary>
   /// <param name="managementObject">
   ///   The management object representing the processor.
   /// </param>
   public Processor(ManagementObject managementObject)
   {
      // No null check is made here; a null object fails only at the first property read.
      _managementObject = managementObject;
   }

   /// <summary>
   ///   Gets the address width of the processor.
   /// </summary>
   public ushort AddressWidth => (ushort)_managementObject.Properties["AddressWidth"].Value;

   /// <summary>
   ///   Gets the processor architecture used by the platform.
   /// </summary>
   public Architecture Architecture => (Architecture)(ushort)_managementObject.Properties["Architecture"].Value;

   /// <summary>
   ///   Gets the availablity and status of the device.
   /// </summary>
   public Availability Availability => (Availability)(ushort)_managementObject.Properties["Availability"].Value;

   /// <summary>
   ///   Gets a short description of the object.
   /// </summary>
   public string Caption => (string)_managementObject.Properties["Caption"].Value;

   /// <summary>
   ///   Gets a Win32 Configuration Manager error code.
   /// </summary>
   public uint ConfigManagerErrorCode => (uint)_managementObject.Properties["ConfigManagerErrorCode"].Value;

   /// <summary>
   ///   Gets value indicating whether the user has configured the device via the Device Manager.
   /// </summary>
   public bool ConfigManagerUserConfig => (bool)_managementObject.Properties["ConfigManagerUserConfig"].Value;

   /// <summary>
   ///   Gets an integer enumeration that indicates the current status of the processor.
   /// </summary>
   public CpuStatus CpuStatus => (CpuStatus)(ushort)_managementObject.Properties["CpuStatus"].Value;

   /// <summary>
   ///   Gets the name of the first concrete class in the inheritance chain of an instance of a
   ///   <see cref="ManagementObject" />.
   /// </summary>
   public string CreationClassName => (string)_managementObject.Properties["CreationClassName"].Value;

   /// <summary>
   ///   Gets the current speed of the processor, in MHz.
   /// </summary>
   public uint CurrentClockSpeed => (uint)_managementObject.Properties["CurrentClockSpeed"].Value;

   /// <summary>
   ///   Gets the current voltage of the processor.
   /// </summary>
   public ushort CurrentVoltage => (ushort)_managementObject.Properties["CurrentVoltage"].Value;

   /// <summary>
   ///   Gets the data width of the processor.
   /// </summary>
   public ushort DataWidth => (ushort)_managementObject.Properties["DataWidth"].Value;

   /// <summary>
   ///   Gets a detailed description of the object.
   /// </summary>
   public string Description => (string)_managementObject.Properties["Description"].Value;

   /// <summary>
   ///   Gets the unique identifier of the processor on a system.
   /// </summary>
   public string DeviceID => (string)_managementObject.Properties["DeviceID"].Value;

   /// <summary>
   ///   Gets a value indicating whether the error information in the LastErrorCode property has been cleared from the
   ///   processor
   ///   after the error was corrected.
   /// </summary>
   public bool ErrorCleared => (bool)_managementObject.Properties["ErrorCleared"].Value;

   /// <summary>
   ///   Gets the error information message in the LastErrorCode property that was cleared.
   /// </summary>
   public string ErrorDescription => (string)_managementObject.Properties["ErrorDescription"].Value;

   /// <summary>
   ///   Gets the external clock frequency of the processor.
   /// </summary>
   public uint ExtClock => (uint)_managementObject.Properties["ExtClock"].Value;

   /// <summary>
   ///   Gets the processor's family type.
   /// </summary>
   public ushort Family => (ushort)_managementObject.Properties["Family"].Value;

   /// <summary>
   ///   Gets a value indicating when the object was installed.
   /// </summary>
   public DateTime InstallDate =>
      _managementObject.Properties["InstallDate"].Value is string installDate
         ? ManagementDateTimeConverter.ToDateTime(installDate)
         : default;

   /// <summary>
   ///   Gets the size of the level 2 processor cache.
   /// </summary>
   public uint L2CacheSize => (uint)_managementObject.Properties["L2CacheSize"].Value;

   /// <summary>
   ///   Gets the speed of the level 2 processor cache.
   /// </summary>
   public uint L2CacheSpeed => (uint)_managementObject.Properties["L2CacheSpeed"].Value;

   /// <summary>
   ///   Gets the size of the level 3 processor cache.
   /// </summary>
   public uint L3CacheSize => (uint)_managementObject.Properties["L3CacheSize"].Value;

   /// <summary>
   ///   Gets the speed of the level 3 processor cache.
   /// </summary>
   public uint L3CacheSpeed => (uint)_managementObject.Properties["L3CacheSpeed"].Value;

   /// <summary>
   ///   Gets the last error code reported by the processor.
   /// </summary>
   public uint LastErrorCode => (uint)_managementObject.Properties["LastErrorCode"].Value;

   /// <summary>
   ///   Gets the level of processor.
   /// </summary>
   public ushort Level => (ushort)_managementObject.Properties["Level"].Value;

   /// <summary>
   ///   Gets the percentage of time that the processor is executing non-Idle threads.
   /// </summary>
   public ushort LoadPercentage => (ushort)_managementObject.Properties["LoadPercentage"].Value;

   /// <summary>
   ///   Gets the name of the processor manufacturer.
   /// </summary>
   public string Manufacturer => (string)_managementObject.Properties["Manufacturer"].Value;

   /// <summary>
   ///   Gets the maximum speed of the processor, in MHz.
   /// </summary>

   public uint MaxClockSpeed => (uint)_managementObject.Properties["MaxClockSpeed"].Value;

   /// <summary>
   ///   Gets the label by which the object is known.
   /// </summary>
   public string Name => (string)_managementObject.Properties["Name"].Value;

   /// <summary>
   ///   Gets the number of cores for the processor.
   /// </summary>
   /// <remarks>
   ///   A processor core is a processing unit (hardware) that reads and executes program instructions. Each processor can read
   ///   additional independent program instruction threads that are possibly coming from different programs.
   /// </remarks>
   public uint NumberOfCores => (uint)_managementObject.Properties["NumberOfCores"].Value;

   /// <summary>
   ///   Gets the number of current logical processors for the processor.
   /// </summary>
   /// <remarks>
   ///   One or more execution cores of a processor which share the same package.
   /// </remarks>
   public uint NumberOfLogicalProcessors => (uint)_managementObject.Properties["NumberOfLogicalProcessors"].Value;

   /// <summary>
   ///   Gets a string that identifies the processor family of the processor
   ///   when its processor family value is equal to <i>1</i>.
   /// </summary>
   public string OtherFamilyDescription => (string)_managementObject.Properties["OtherFamilyDescription"].Value;

   /// <summary>
   ///   Gets the unique identifier of the processor device on the computer system.
   /// </summary>
   public string PNPDeviceID => (string)_managementObject.Properties["PNPDeviceID"].Value;

   /// <summary>
   ///   Gets a collection of integers that represent the specific power-related capabilities of a device.
   /// </summary>
   public IEnumerable<ushort> PowerManagementCapabilities =>
      (ushort[])_managementObject.Properties["PowerManagementCapabilities"].Value;

   /// <summary>
   ///   Gets a value indicating whether the device can support Advanced Configuration and Power Management Standard (ACPI).
   /// </summary>
   public bool PowerManagementSupported => (bool)_managementObject.Properties["PowerManagementSupported"].Value;

   /// <summary>
   ///   Gets the processor identification.
   /// </summary>
   /// <remarks>
   ///   The value's meaning is relative to the processor's architecture (<see cref="Architecture" />).
   /// </remarks>
   public string ProcessorId => (string)_managementObject.Properties["ProcessorId"].Value;

   /// <summary>
   ///   Gets the processor type.
   /// </summary>
   public ushort ProcessorType => (ushort)_managementObject.Properties["ProcessorType"].Value;

   /// <summary>
   ///   Gets the processor revision.
   /// </summary>
   /// <remarks>
   ///   The value's meaning is relative to the processor's architecture (<see cref="Architecture" />).
   /// </remarks>
   public ushort Revision => (ushort)_managementObject.Properties["Revision"].Value;

   /// <summary>
   ///   Gets the role of the processor.
   /// </summary>
   public string Role => (string)_managementObject.Properties["Role"].Value;

   /// <summary>
   ///   Gets the socket used for the processor on the system circuit board.
   /// </summary>
   public string SocketDesignation => (string)_managementObject.Properties["SocketDesignation"].Value;

   /// <summary>
   ///   Gets the current status of the processor.
   /// </summary>
   public string Status => (string)_managementObject.Properties["Status"].Value;

   /// <summary>
   ///   Gets state information for the device.
   /// </summary>
   public ushort StatusInfo => (ushort)_managementObject.Properties["StatusInfo"].Value;

   /// <summary>
   ///   Gets the stepping for the processor.
   /// </summary>
   public string Stepping => (string)_managementObject.Properties["Stepping"].Value;

   /// <summary>
   ///   Gets the name of the first concrete class to which the instance belongs.
   /// </summary>
   public string SystemCreationClassName => (string)_managementObject.Properties["SystemCreationClassName"].Value;

   /// <summary>
   ///   Gets the name of the scoping system.
   /// </summary>
   public string SystemName => (string)_managementObject.Properties["SystemName"].Value;

   /// <summary>
   ///   Gets an identifier for the processor installed on the computer system.
   /// </summary>
   /// <remarks>
   ///   This identifier is the same as <see cref="ProcessorId" />
   /// </remarks>
   public string UniqueId => (string)_managementObject.Properties["UniqueId"].Value;

   /// <summary>
   ///   Gets a variable that identifies the mechanism the motherboard uses to hold the processor.
   /// </summary>
   public ushort UpgradeMethod => (ushort)_managementObject.Properties["UpgradeMethod"].Value;

   /// <summary>
   ///   Gets the processor version.
   /// </summary>
   public string Version => (string)_managementObject.Properties["Version"].Value;

   /// <summary>
   ///   Gets a value indicating the processor's voltage capabilities.
   /// </summary>
   /// <remarks>
   ///   This value is a bit mask constructed by OR'ing together the following values:
   ///   <list type="bullet">
   ///     <listheader>
   ///       <term>Value</term>
   ///       <description>Meaning</description>
   ///     </listheader>
   ///     <item>
   ///       <term><i>000001</i></term>
   ///       <description>5V.</description>
   ///     </item>
   ///     <item>
   ///       <term><i>000010</i></term>
   ///       <description>3.3V.</description>
   ///     </item>
   ///     <item>
   ///       <term><i>000100</i></term>
   ///       <description>2.9V</description>
   ///     </item>
   ///     <item>
   ///       <term><i>001000</i></term>
   ///       <description>Reserved for future use.</description>
   ///     </item>
   ///     <item>
   ///       <term><i>010000</i></term>
   ///       <description>Reserved for future use.</description>
   ///     </item>
   ///     <item>
   ///       <term><i>100000</i></term>
   ///       <description>Reserved for future use.</description>
   ///     </item>
   ///   </list>
   /// </remarks>
   public uint VoltageCaps => (uint)_managementObject.Properties["VoltageCaps"].Value;
}
