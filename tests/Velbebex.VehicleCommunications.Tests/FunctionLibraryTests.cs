using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210;
using Xunit;
using ComRp1210Library = Velbebex.Automotive.ComponentObjectModel.RP1210.Rp1210Library;

namespace Velbebex.VehicleCommunications.Tests;

/// <summary>L7: a vendor VCI library loaded through WindowsVciFunctionLibrary (009) and the loader stand-in.</summary>
public class FunctionLibraryTests
{
    /// <summary>
    /// The library does not export this name, so binding it fails with
    /// ProcedureAddressNotFoundException.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [ProcedureName("RP1210_NotExported")]
    private delegate short NotExported();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [ProcedureName("RP1210_ClientDisconnect")]
    private delegate short ClientDisconnect(short client);

    [Fact]
    public void LoadsTheVendorLibraryAndBindsItsFunctions()
    {
        using var library = new Rp1210Library(new WindowsVciFunctionLibrary());
        library.OpenLibrary(Stubs.Path("librp1210vehicle.so"));

        var client = library.ClientConnect(1, "J1939", 0, 0, 0);

        // Client ids run 0 to 127; a larger return is an error code, as 136 below shows.
        Assert.InRange(client, 0, 127);
        var api = new StringBuilder(17);
        var dll = new StringBuilder(17);
        var firmware = new StringBuilder(17);
        Assert.Equal(0, library.ReadDetailedVersion(client, api, dll, firmware));
        Assert.Equal("3.0", api.ToString());
        Assert.Equal(0, library.ClientDisconnect(client));
        library.CloseLibrary();
        Assert.False(library.IsOpen);
        // Once the library is closed, calls throw LibraryNotOpenException.
        Assert.Throws<LibraryNotOpenException>(() => library.ClientDisconnect(client));
    }

    [Fact]
    public void RefusesMissingLibrariesAndFunctions()
    {
        using var functions = new WindowsVciFunctionLibrary();

        Assert.Throws<FileLoadException>(() => functions.Open(new FileInfo(Stubs.Path("libnosuchvendor.so"))));
        functions.Open(new FileInfo(Stubs.Path("librp1210vehicle.so")));
        Assert.Throws<ProcedureAddressNotFoundException>(() => functions.GetDelegate<NotExported>());
        functions.Close();
        Assert.Null(functions.AssemblyFile);
        // With no library open the lookup fails on the module, not on the procedure name.
        Assert.Throws<ModuleNotFoundException>(() => functions.GetDelegate<NotExported>(false));
    }

    [Fact]
    public void AnotherLibraryOpenedGivesNoFunctionOfTheOneBefore()
    {
        using var functions = new WindowsVciFunctionLibrary();
        functions.Open(new FileInfo(Stubs.Path("librp1210vehicle.so")));
        Assert.NotNull(functions.GetDelegate<ClientDisconnect>());

        // Opening a second library replaces the first, so names resolve only against the new one.
        functions.Open(new FileInfo(Stubs.Path("libdpduvehicle.so")));

        Assert.Throws<ProcedureAddressNotFoundException>(() => functions.GetDelegate<ClientDisconnect>());
    }

    [Fact]
    public void TheComWrapperCallsTheVendorLibrary()
    {
        using var library = new ComRp1210Library();
        library.OpenLibrary(Stubs.Path("librp1210vehicle.so"));
        var client = library.ClientConnect(1, "J1939:Baud=Auto", 0, 0, 0);

        Assert.Equal(0, library.ReadDetailedVersion(client, out var api, out var dll, out _));
        Assert.Equal("3.0 1.0.0", api + " " + dll);
        // An unsupported protocol returns error code 136 in place of a client id; GetErrorMsg
        // turns that code into its text.
        Assert.Equal(136, library.ClientConnect(1, "J1708", 0, 0, 0));
        Assert.Equal(0, library.GetErrorMsg(136, out var message));
        Assert.Equal("Invalid protocol", message);
        library.CloseLibrary();
        Assert.Throws<LibraryNotOpenException>(() => library.ClientDisconnect(client));
    }
}
