using System;
using System.IO;
using System.Text;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210;
using Xunit;

namespace Velbebex.VehicleCommunications.Tests;

public class FunctionLibraryTests
{
    [Fact]
    public void LoadsTheVendorLibraryAndBindsItsFunctions()
    {
        using var library = new Rp1210Library(new WindowsVciFunctionLibrary());
        library.OpenLibrary(Stubs.Path("librp1210vehicle.so"));
        Assert.True(library.IsOpen);

        var client = library.ClientConnect(1, "J1939", 0, 0, 0);
        Assert.InRange(client, 0, 127);
        var api = new StringBuilder(17);
        var dll = new StringBuilder(17);
        var firmware = new StringBuilder(17);
        Assert.Equal(0, library.ReadDetailedVersion(client, api, dll, firmware));
        Assert.Equal("3.0", api.ToString());
        Assert.Equal(0, library.ClientDisconnect(client));
    }
}
