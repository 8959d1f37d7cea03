/*
 * Describes a plug-in by name, title and filename fragment, copies itself, and creates the
 * plug-in, handing it the shared virtual scope property.
 */
using System.Collections.Generic;
using QuavoRix;
using Velbebex.Devices;

namespace MelnoZa.Common
{
   public interface IHellCatPlugInDescriptor
   {
      IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty);
      IHellCatPlugInDescriptor Copy();
      string Name { get; }
      string FilenameFragment { get; }
      string Title { get; }
      CommandLineParser StartupParameters { get; set; }
      IEnumerable<string> CrashReportFiles { get; }
   }
}
