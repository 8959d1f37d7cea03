using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Velbebex.Common;

namespace Velbebex.Windows.Management;

/// <summary>
///   Contains methods related to <see cref="Processor" /> objects.
/// </summary>
public static class Processors
{
   /// <summary>
   ///   Returns all processor objects
   /// </summary>
   /// <returns>
   ///   A <see cref="IReadOnlyCollection{T}" /> that represents information about all the processors.
   /// </returns>
   public static IReadOnlyCollection<Processor> GetAll()
   {
      // Filled only inside the try, so the collection never holds objects from a failed
      // enumeration.
      var processors = new List<Processor>();

      try
      {
         using var managementClass = new ManagementClass("Win32_Processor");
         foreach (var managementObject in managementClass.GetInstances().Cast<ManagementObject>())
            processors.Add(new Processor(managementObject));
      }
      catch (ManagementException ex)
      {
         Tracer.WriteException(ex, true);
         // Discards any instances added before the failure, so callers get either every processor
         // or an empty collection, never a partial list.
         processors.Clear();
      }
      catch (UnauthorizedAccessException ex)
      {
         Tracer.WriteException(ex, true);
         processors.Clear();
      }
      catch (Exception ex)
      {
         Tracer.WriteException(ex, true);
         processors.Clear();
      }

      // Empty both after a failure and when the query returns no instances.
      return processors.AsReadOnly();
   }
}
