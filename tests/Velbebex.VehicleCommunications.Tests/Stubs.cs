using System.IO;

namespace Velbebex.VehicleCommunications.Tests;

/// <summary>Where the VCI stand-ins are: beside the test assembly.</summary>
internal static class Stubs
{
    internal static string Path(string fileName) =>
        System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Stubs).Assembly.Location)!, fileName);
}
