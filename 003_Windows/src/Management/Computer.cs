using System.Management;

namespace Velbebex.Windows.Management;

/// <summary>
///   Represents a computer.
/// </summary>
public class Computer
{
   /// <summary>
   /// Every property reads from this object on each access; nothing is cached in this class. Casts
   /// to value types throw NullReferenceException when WMI reports the property as null, while
   /// string casts just return null.
   /// </summary>
   private readonly ManagementObject _managementObject;

   /// <summary>
   ///   Initializes a new instance of the <see cref="Computer" /> class.
   /// </summary>
   /// <param name="managementObject">
   ///   The management object representing the computer.
   /// </param>
   public Computer(ManagementObject managementObject)
   {
      _managementObject = managementObject;
   }

   /// <summary>
   ///   Gets the manufacturer of the computer.
   /// </summary>
   public string Manufacturer => (string)_managementObject.Properties["Manufacturer"].Value;

   /// <summary>
   ///   Gets the model of the computer.
   /// </summary>
   public string Model => (string)_managementObject.Properties["Model"].Value;

   /// <summary>
   ///   Gets the total physical memory of the computer.
   /// </summary>
   public ulong TotalPhysicalMemory => (ulong)_managementObject.Properties["TotalPhysicalMemory"].Value;
}
