using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Velbebex.Common;

namespace Velbebex.Windows.Management;

/// <summary>
///   Contains methods related to <see cref="Computer" /> objects.
/// </summary>
public static class Computers
{
   /// <summary>
   ///   Returns information about all the executing computers.
   /// </summary>
   /// <returns>
   ///   A <see cref="IReadOnlyCollection{T}" /> that represents information about all the computers.
   /// </returns>
   public static IReadOnlyCollection<Computer> GetAll()
   {
      // Filled only inside the try, so the collection never holds objects from a failed
      // enumeration.
      var computers = new List<Computer>();

      try
      {
         // WMI class names are case-insensitive, so this spelling resolves to
         // Win32_ComputerSystem.
         using var managementClass = new ManagementClass("WIN32_ComputerSystem");
         foreach (var managementObject in managementClass.GetInstances().Cast<ManagementObject>())
            computers.Add(new Computer(managementObject));
      }
      catch (ManagementException ex)
      {
         Tracer.WriteException(ex, true);
         // Discards any instances added before the failure, so callers get either every instance
         // or an empty collection, never a partial list.
         computers.Clear();
      }
      catch (UnauthorizedAccessException ex)
      {
         Tracer.WriteException(ex, true);
         computers.Clear();
      }
      catch (Exception ex)
      {
         Tracer.WriteException(ex, true);
         computers.Clear();
      }

      // Empty both after a failure and when the query returns no instances.
      return computers.AsReadOnly();
   }
}
