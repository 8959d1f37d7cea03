/*
 * Finds plugin descriptors in assemblies whose file names come from the comma-separated "Plugins"
 * feature value, resolved against the given directory, and keeps them in one shared static list.
 * FindPlugIns must run first: it loads those assemblies, creates an instance of each non-abstract
 * type implementing IHellCatPlugInDescriptor, and replaces the list. The lookup and creation
 * methods then search that list by Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using QuavoRix;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Devices;
using MelnoZa.Common;
using MelnoZa.Common.Security;

namespace MelnoZa
{
  public static class PlugInLoader
  {
    /// <summary>
    /// Returns a new array sorted by Title each time, while the stored list keeps load order.
    /// </summary>
    public static IHellCatPlugInDescriptor[] PluginDescriptors
    {
      get
      {
        if (pluginDescriptors.Count == 0)
          return [ ];
        else
          return pluginDescriptors.OrderBy(e => e.Title).ToArray();
      }
    }

    public static void FindPlugIns(string path)
    {
      Tracer.WriteInfo("PlugInLoader.FindPlugIns: " + path);
      Contracts.Requires(path != null);

      DirectoryInfo directory = new DirectoryInfo(path);
      // With no lookup instance or no "Plugins" feature, the empty string splits into no entries,
      // so no assemblies load and the list becomes empty; "a,,b" yields two files.
      string served = FeaturesLookup.GetInstance()?.GetFeature("Plugins") ?? string.Empty;
      IEnumerable<FileInfo> files = served.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(e => new FileInfo(Path.Combine(directory.FullName, e)));

      #pragma warning disable CA1416
      IEnumerable<Assembly> assemblies = files.Select(e => Assembly.LoadFrom(e.FullName)).Catch(ex => Tracer.WriteException(ex, true));
      pluginDescriptors = Create(assemblies);

      foreach (var descriptor in pluginDescriptors)
      {
        Tracer.WriteInfo("Found plugin: " + descriptor.Name);
      }
    }

    public static IHellCatPlugInDescriptor GetDescriptor(string name)
    {
      // First throws InvalidOperationException when no descriptor has this name, so FindByName can
      // be checked beforehand; with duplicate names the earliest loaded wins.
      return pluginDescriptors.First(e => e.Name == name);
    }

    public static IHellCatPlugIn CreatePlugIn(string name, Property<IConverter> virtualScopeProperty)
    {
      try
      {
        Tracer.WriteInfo("PlugInLoader.CreatePlugIn: " + name);
        // Throws like GetDescriptor on an unknown name; the finally block still logs the finishing
        // line.
        return pluginDescriptors.First(e => e.Name == name).CreatePlugIn(virtualScopeProperty);
      }
      finally
      {
        Tracer.WriteInfo("PlugInLoader.CreatePlugIn finishing");
      }
    }

    public static IHellCatPlugIn CreatePlugIn(IHellCatPlugInDescriptor descriptor, Property<IConverter> virtualScopeProperty)
    {
      Tracer.WriteInfo("PlugInLoader.CreatePlugIn: " + descriptor.Name);
      return descriptor.CreatePlugIn(virtualScopeProperty);
    }

    public static bool FindByName(string name)
    {
      try
      {
        Tracer.WriteInfo("PlugInLoader.FindByName: " + name);
        return pluginDescriptors.Any(e => e.Name == name);
      }
      finally
      {
        Tracer.WriteInfo("PlugInLoader.FindByName finishing");
      }
    }

    private static List<IHellCatPlugInDescriptor> Create(IEnumerable<Assembly> assemblies)
    {
      List<IHellCatPlugInDescriptor> result = [ ];

      foreach (var e in assemblies)
      {
        Type[] types;

        try
        {
          types = e.GetTypes();
        }
        catch (Exception ex)
        {
          Tracer.WriteWarning("Error loading plugin: " + e.FullName);
          Tracer.WriteExceptionAsWarning(ex, true);
          // A ReflectionTypeLoadException still carries the types that did load, so those are kept
          // minus the null slots; any other exception leaves types null and skips the assembly.
          types = (ex as ReflectionTypeLoadException)?.Types.Where(t => t != null).ToArray();
        }

        if (types != null)
        {
          // Interfaces count as abstract and are excluded; each remaining type is built with
          // Activator.CreateInstance, which needs a parameterless constructor.
          result.AddRange(types
            .Where(t => !t.IsAbstract)
            .Where(t => t.GetInterfaces().Contains(typeof(IHellCatPlugInDescriptor)))
            .ToArray()
            .Select(Activator.CreateInstance).Cast<IHellCatPlugInDescriptor>().Catch(ex => Tracer.WriteException(ex, true)));
        }
      }

      return result;
    }

    /// <summary>
    /// Empty until FindPlugIns assigns a fresh list, which it does on every call.
    /// </summary>
    private static List<IHellCatPlugInDescriptor> pluginDescriptors = new List<IHellCatPlugInDescriptor>();
  }
}
