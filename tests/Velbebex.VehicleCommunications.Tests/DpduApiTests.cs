using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.Protocols;
using Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;
using Velbebex.VehicleCommunications.Iso22900.Files;
using Velbebex.VehicleCommunications.Iso22900.Files.RootDescriptionFile;
using Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;
using Xunit;

namespace Velbebex.VehicleCommunications.Tests;

/// <summary>L8: the D-PDU API host over the D-PDU stand-in (stubs/vci/libdpduvehicle.so), found through a root description file.</summary>
public sealed class DpduApiTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, deleted with its contents in Dispose.
    /// </summary>
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dpdu-" + Guid.NewGuid().ToString("N"))).FullName;

    public DpduApiTests()
    {
        Environment.SetEnvironmentVariable("VCI_STUB_VIN", "1VBTEST4567890123");
        Environment.SetEnvironmentVariable("VCI_STUB_RPM", "2104.25");
        Environment.SetEnvironmentVariable("VCI_STUB_SPEED_KPH", "87");
    }

    public void Dispose() => Directory.Delete(folder, true);

    [Theory]
    [InlineData("ISO_OBD_on_ISO_15765_4_CAN")]
    [InlineData("ISO_14229_3_on_ISO_15765_2_CAN")]
    public void ScansTheCanLinkAndReadsTheVinAndTheEngineSpeed(string resourceName)
    {
        using var api = OpenApi();
        var information = api.GetModuleInformation().Single();
        Assert.Equal("Velbebex simulated VCI", information.VendorModuleName);
        using var module = api.GetModule(information);
        var resource = module.SupportedResources.Single(x => x.ShortName == resourceName);
        // The resource names its protocol by reference into the module description file.
        var protocol = resource.Protocol.FindReferencedItem(api.GetModuleDescriptionFile()!.Protocols)!;

        // DetermineProtocol can return null, which the assert below rejects.
        using var manager = protocol.StandardProtocolShortName!.Value.GetScanSequence().DetermineProtocol(module, resource.Id, CancellationToken.None);

        Assert.NotNull(manager);
        // The handler is attached before any request so that no result is missed.
        var results = Collect(manager);
        Assert.True(manager.StartVinRequest());
        Assert.Equal("1VBTEST4567890123", Read(results, manager.Protocol, AcceptanceId.VehicleIdentificationNumber));
        Assert.True(manager.StartVinRequest()); // asked a second time
        Assert.Equal("1VBTEST4567890123", Read(results, manager.Protocol, AcceptanceId.VehicleIdentificationNumber));
        Assert.True(manager.StartEngineSpeedPoll(TimeSpan.FromMilliseconds(50)));
        Assert.True(manager.StartEngineSpeedPoll(TimeSpan.FromMilliseconds(20))); // restarted without a stop
        // Each Read takes a new result, so the 20 ms poll must deliver engine speed at least
        // twice.
        Assert.Equal(2104.25, Read(results, manager.Protocol, AcceptanceId.EngineSpeed));
        Assert.Equal(2104.25, Read(results, manager.Protocol, AcceptanceId.EngineSpeed));
        manager.StopEngineSpeedPoll();
    }

    [Fact]
    public void ReadsTheRoadSpeedOfAVehicleOfThePduDefinitions()
    {
        // The definitions are expected to hold exactly one vehicle.
        var definitions = VehiclePduDefinitionsManager.Current.PduDefinitions;
        var vehicle = definitions.VehicleCategories.SelectMany(x => x.Vehicles).Single();
        using var api = OpenApi();
        using var module = api.GetModule(api.GetModuleInformation().Single());

        using var manager = CustomVehicle.GetCustomVehicleLinkManager(module, vehicle.Id);

        Assert.NotNull(manager);
        var results = Collect(manager);
        Assert.True(manager.StartRoadSpeedPoll(TimeSpan.FromMilliseconds(20)));
        Assert.Equal(87.0, Read(results, manager.Protocol, AcceptanceId.RoadSpeed));
        manager.StopRoadSpeedPoll();
    }

    [Theory]
    [InlineData(500000u, true)]
    [InlineData(250000u, false)]
    public void TheComParametersOfALinkDecideWhetherTheEcuAnswers(uint baudRate, bool answers)
    {
        using var api = OpenApi();
        using var module = api.GetModule(api.GetModuleInformation().Single());
        using var link = module.CreateComLogicalLink(1);
        link.SetComParameters(new[] { new Iso22900.ComParameter("CP_CanBaudrateRecord", new[] { baudRate }) });
        link.Connect();

        // Service 09 PID 02 asks for the VIN, and a positive reply starts with 0x49, the service
        // plus 0x40.
        link.StartCommunication(new byte[] { 0x09, 0x02 }, new[] { new ResponseData { ResponseType = ResponseType.Positive, PatternData = new byte[] { 0x49 }, MaskData = new byte[] { 0xFF }, UniqueResponseIds = new[] { uint.MaxValue } } }, acceptanceId: 7);

        // Polls for up to one second; a link without an answer leaves answer null.
        var deadline = DateTime.Now.AddSeconds(1);
        ResultData? answer = null;
        while (answer is null && DateTime.Now < deadline)
        {
            answer = link.GetEventItem()?.ResultData;
        }

        Assert.Equal(answers, answer.HasValue);
        // A string for a numeric parameter, and an unknown parameter name, are both refused.
        Assert.Throws<InvalidCastException>(() => link.SetComParameter("CP_RequestAddrMode", "two"));
        Assert.Throws<ArgumentException>(() => link.SetComParameter("CP_NoSuchParameter", 1u));
    }

    [Fact]
    public void ReadsTheModuleAndCableDescriptionFiles()
    {
        using var api = OpenApi();

        var mdf = api.GetModuleDescriptionFile()!;
        var cdf = api.GetCableDescriptionFile()!;

        Assert.Equal(12u, mdf.CommunicationParameters.Single(x => x.ShortName == "CP_CanRespUSDTId").Id);
        var obd = mdf.Protocols.Single(x => x.Id == 1);
        Assert.Equal(StandardProtocolShortName.ISO_OBD_on_ISO_15765_4, obd.StandardProtocolShortName);
        Assert.Equal("ISO OBD on ISO 15765-4 (ISO_OBD_on_ISO_15765_4)", obd.ToString());
        // The cable maps DLC pins 6 and 14, the CAN lines of a J1962 connector.
        Assert.Equal(new[] { 6, 14 }, cdf.Cables.Single().Mappings.Select(x => x.PinOnDlc));
        Assert.Equal("SAE J1962-A", cdf.DlcTypes.Single(x => x.Eid == cdf.Cables[0].DlcType.IdReference).Description);
    }

    /// <summary>Opens the D-PDU API that the root description file names, as the host finds it.</summary>
    private Iso22900Api OpenApi()
    {
        var rootFile = Path.Combine(folder, "root.xml");
        // The library is given as a plain path, while the description files are given as file
        // URIs.
        File.WriteAllText(rootFile, $"""
            <MVCI_PDU_API_ROOT MVCI_PART2_STANDARD_VERSION="3.0.0">
              <MVCI_PDU_API>
                <SHORT_NAME>SIM_DPDU</SHORT_NAME>
                <DESCRIPTION>Simulated D-PDU API</DESCRIPTION>
                <SUPPLIER_NAME>Velbebex stand-in</SUPPLIER_NAME>
                <LIBRARY_FILE URI="{Stubs.Path("libdpduvehicle.so")}" />
                <MODULE_DESCRIPTION_FILE URI="{new Uri(Stubs.Path("dpduvehicle_mdf.xml"))}" />
                <CABLE_DESCRIPTION_FILE URI="{new Uri(Stubs.Path("dpduvehicle_cdf.xml"))}" />
              </MVCI_PDU_API>
            </MVCI_PDU_API_ROOT>
            """);
        RootDescriptionFile root;
        using (var reader = File.OpenRead(rootFile))
        {
            root = (RootDescriptionFile)new XmlSerializer(typeof(RootDescriptionFile)).Deserialize(reader);
        }

        var description = root.Api.Single();
        var library = new WindowsVciFunctionLibrary();
        library.Open(new FileInfo(description.LibraryFile.Uri));
        return new Iso22900Api(library, new Uri(description.ModuleDescriptionFile.Uri), new Uri(description.CableDescriptionFile.Uri), description.ShortName);
    }

    private static BlockingCollection<ResultData> Collect(CanLinkManager manager)
    {
        var results = new BlockingCollection<ResultData>();
        manager.LinkManagerApiNotification += (_, e) =>
        {
            foreach (var item in e.GetEventItems())
            {
                if (item.ResultData is { } result)
                {
                    results.Add(result);
                }
            }
        };
        // Drops anything queued before the test's own requests.
        manager.ClearEventQueue();
        return results;
    }

    /// <summary>Decodes the next result for a parameter, as the vehicle connection does.</summary>
    private static object Read(BlockingCollection<ResultData> results, IIso22900Protocol protocol, AcceptanceId acceptanceId)
    {
        // Results for other parameters are skipped. The timeout is thrown only after 5 s with no
        // result at all.
        while (results.TryTake(out var result, TimeSpan.FromSeconds(5)))
        {
            if ((AcceptanceId)result.AcceptanceId != acceptanceId)
            {
                continue;
            }

            var identifier = protocol.ParameterIdentifiers[acceptanceId];
            var data = result.Data.Span;
            // The value is the last ResponseSize bytes of the response.
            var value = data.Slice(data.Length - identifier.ResponseSize);
            // ASCII identifiers decode to text and all others to numbers.
            return identifier is AsciiParameterIdentifier ascii ? ascii.Converter(value) : ((NumericParameterIdentifier)identifier).Converter(value);
        }

        throw new TimeoutException($"No result for {acceptanceId}.");
    }
}
