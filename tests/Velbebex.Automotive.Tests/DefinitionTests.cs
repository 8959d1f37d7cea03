/*
 * Loads the embedded definitions either directly or as text that a test first edits by string or
 * regex replacement, then parses it again through fresh MemoryStreams. Loaded connections are
 * converted into advanced ISO 15765 configurations to check the addresses and redirections they
 * produce. Node parses a lone DID or response fragment, so theories can feed malformed input
 * straight to DidDefinition and ValueInDidResponse. Custom PIDs are round-tripped through
 * XmlWriter, and the advanced configuration through a temporary file and JSON text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Xunit;

namespace Velbebex.Automotive.Tests;

/// <summary>L9: vehicle type definitions XML, DID evaluation, the PID library and the ISO 15765 configuration JSON.</summary>
public sealed class DefinitionTests
{
    /// <summary>
    /// Load takes a definitions stream and an imported stream; both come from the same embedded
    /// resource, opened twice so that each has its own read position.
    /// </summary>
    internal static VehicleTypes LoadDefaultVehicleTypes(string language = "en-US")
    {
        var assembly = typeof(VehicleTypes).Assembly;
        using var definitions = assembly.GetManifestResourceStream("Velbebex.Automotive.VehicleTypeDefinitions.xml")!;
        using var imported = assembly.GetManifestResourceStream("Velbebex.Automotive.VehicleTypeDefinitions.xml")!;
        return VehicleTypes.Load(definitions, imported, language);
    }

    /// <summary>
    /// Loads the defaults anew on every call, then follows the single category through pass-thru
    /// connections and their UDS protocols; Single throws unless exactly one category and exactly
    /// one DID with that name exist.
    /// </summary>
    private static DidDefinition Did(string name) => LoadDefaultVehicleTypes().Categories.Single().VehicleTypes
        .SelectMany(type => type.Connections).OfType<PassThruConnection>().SelectMany(c => c.Protocols).OfType<UdsProtocol>()
        .SelectMany(p => p.DidDefinitions).Single(d => d.Name == name);

    private static string DefaultDefinitionsXml()
    {
        using var stream = typeof(VehicleTypes).Assembly.GetManifestResourceStream("Velbebex.Automotive.VehicleTypeDefinitions.xml")!;
        // Reading the resource as text lets a test edit it before it is parsed.
        return new StreamReader(stream).ReadToEnd();
    }

    private static VehicleTypes LoadDefinitions(string xml)
    {
        var bytes = Encoding.UTF8.GetBytes(xml);
        // Two streams over the same bytes, for the same reason as the two resource streams above.
        return VehicleTypes.Load(new MemoryStream(bytes), new MemoryStream(bytes));
    }

    [Fact]
    public void LoadsTheVehicleTypesWithTheirConnectionsInTheChosenLanguage()
    {
        // With de-DE the category name comes out in German, while the vehicle type names asserted
        // below are unchanged.
        var types = LoadDefaultVehicleTypes("de-DE");

        var category = types.Categories.Single();
        Assert.Equal("Personenwagen", category.Name);
        Assert.Equal(new[] { "OBD-II on CAN (11 bit, 500 kBaud)", "UDS engine ECU (11 bit, 500 kBaud)" }, category.VehicleTypes.Select(t => t.Name));
        var uds = (PassThruConnection)category.VehicleTypes[1].Connections.Single();
        Assert.Equal(CanIdSize.CanIdWith11Bits, uds.CanIdSize);
        Assert.Equal(500000u, uds.BaudRate);
        Assert.Equal(0x7DF, uds.FunctionalRequestAddress!.Address);
        Assert.True(uds.SingleUdsProtocolItemPresent);
        var obd = (PassThruConnection)category.VehicleTypes[0].Connections.Single();
        // Eight filters pair responses 0x7E8 to 0x7EF with flow-control addresses 0x7E0 to 0x7E7,
        // i running from 0 to 7.
        Assert.Equal(Enumerable.Range(0, 8).Select(i => (0x7E8 + i, 0x7E0 + i)), obd.MessageFilters.Select(f => (f.AcceptedResponseAddress, f.FlowControlAddress)));
        Assert.Single(obd.ConvertToAdvancedConfiguration().Iso15765Configurations);
    }

    [Fact]
    public void AConnectionWithoutAFunctionalRequestAddressUsesTheStandardBroadcastAddress()
    {
        // Singleline lets .*? cross line breaks, and the lazy match removes each element on its
        // own rather than everything from the first opening tag to the last closing tag.
        var xml = Regex.Replace(DefaultDefinitionsXml(), "<FunctionalRequestAddress>.*?</FunctionalRequestAddress>", string.Empty, RegexOptions.Singleline);
        var types = LoadDefinitions(xml).Categories.Single().VehicleTypes;
        var obd = (PassThruConnection)types[0].Connections.Single();
        var uds = (PassThruConnection)types[1].Connections.Single();

        Assert.Null(obd.FunctionalRequestAddress);
        // The stored address is now null, yet conversion still gives 0x7DF for both the OBD and
        // the UDS connection.
        Assert.Equal(0x7DF, obd.ConvertToAdvancedConfiguration().Iso15765Configurations.Single().DefaultBroadcastAddress.Address);
        Assert.Equal(0x7DF, uds.ConvertToAdvancedConfiguration().UdsIso15765AdvancedConfigurations.Single().DefaultBroadcastAddress.Address);
    }

    [Fact]
    public void APidRedirectionSendsItsActualRequestForTheStandardOne()
    {
        // Replace edits every occurrence of the OBDII name; the Single call below holds only if
        // one connection carries that name.
        var xml = DefaultDefinitionsXml().Replace("<Name>OBDII</Name>", "<Name>OBDII</Name><PidRedirection>" +
            "<Actual><ServiceNumber>0x22</ServiceNumber><Pid>0xF40C</Pid></Actual>" +
            "<Standard><ServiceNumber>0x01</ServiceNumber><Pid>0x0C</Pid></Standard></PidRedirection>");
        var obd = (PassThruConnection)LoadDefinitions(xml).Categories.Single().VehicleTypes[0].Connections.Single();

        var redirection = obd.ConvertToAdvancedConfiguration().Iso15765Configurations.Single().PidRedirections.Single();

        Assert.Equal((0x22, 0xF40C), (redirection.ActualTransmittedPidRequest.ServiceNumber, redirection.ActualTransmittedPidRequest.Pid));
        // The actual request takes the connection's broadcast address 0x7DF; the standard request
        // keeps service 0x01 and PID 0x0C.
        Assert.Equal(0x7DF, redirection.ActualTransmittedPidRequest.BroadcastAddress.Address);
        Assert.Equal((0x01, 0x0C), (redirection.StandardPidRequest.ServiceNumber, redirection.StandardPidRequest.Pid));
    }

    [Fact]
    public void AVehicleTypeWithoutAKnownConnectionIsRejected()
    {
        const string xml = "<VehicleTypeDefinitions><VehicleType><Name>Bus</Name><Connections><EquipmentType>Carrier pigeon</EquipmentType></Connections></VehicleType></VehicleTypeDefinitions>";
        // An EquipmentType the loader does not know fails the whole load; this uses the overload
        // taking one stream.
        Assert.Throws<VehicleTypeDefinitionInvalidException>(() => VehicleTypes.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
    }

    [Fact]
    public void EvaluatesDidResponsesWithFormulaScalingAndText()
    {
        // The two bytes 0x1AF8 are 6904, and 6904 / 4 = 1726, the value asserted; the text form
        // adds the unit.
        var engineSpeed = Did("Engine speed").ValuesInResponse.Single().EvaluateDidResponse(new byte[] { 0x1A, 0xF8 });
        Assert.True(engineSpeed.EvaluatedSuccessfully);
        Assert.Equal(1726.0, engineSpeed.AsNumericValue);
        Assert.Equal("1726 rpm", engineSpeed.ToString());

        var coolant = Did("Coolant temperature").ValuesInResponse.Single().EvaluateDidResponse(new byte[] { 130 });
        Assert.Equal(90.0, coolant.AsNumericValue);

        // The VIN's bytes come back as ASCII text in Value.
        var vin = Did("Vehicle identification number").ValuesInResponse.Single().EvaluateDidResponse(Encoding.ASCII.GetBytes("1VBSIMULATED00042"));
        Assert.Equal("1VBSIMULATED00042", vin.Value);
        Assert.Equal(0xF190, Did("Vehicle identification number").DidValue);
        // Engine speed is requested physically, coolant temperature functionally.
        Assert.True(Did("Engine speed").UsePhysicalRequest);
        Assert.True(Did("Coolant temperature").UseFunctionalRequest);
    }

    /// <summary>
    /// Cases: two bytes needed and one sent; C with a two-byte size and three bytes sent; a formula
    /// that cannot be parsed; a scaling formula that cannot be parsed; four bytes declared and two
    /// sent.
    /// </summary>
    [Theory]
    [InlineData("<Formula>((A * 256) + B) / 4</Formula><SizeInBytes>2</SizeInBytes>", new byte[] { 0x1A }, DidEvaluationError.SizeOfReceivedResponseDataInsufficient)]
    [InlineData("<Formula>C</Formula><SizeInBytes>2</SizeInBytes>", new byte[] { 1, 2, 3 }, DidEvaluationError.SizeOfReceivedResponseDataInsufficient)]
    [InlineData("<Formula>A +* 2</Formula>", new byte[] { 1 }, DidEvaluationError.ExpressionNotUnderstood)]
    [InlineData("<Formula>A</Formula><ScalingFormula>X /</ScalingFormula>", new byte[] { 1 }, DidEvaluationError.ScalingExpressionNotUnderstood)]
    [InlineData("<SizeInBytes>4</SizeInBytes>", new byte[] { 0x41, 0x42 }, DidEvaluationError.SizeOfReceivedResponseDataInsufficient)]
    public void ADidResponseThatDoesNotFitItsDefinitionGivesTheError(string elements, byte[] response, DidEvaluationError error)
    {
        // Node returns the DidResponse element itself, wrapped as a NamedNode.
        var value = new ValueInDidResponse(Node($"<DidResponse><Name>Value</Name>{elements}</DidResponse>"));

        var result = value.EvaluateDidResponse(response);

        Assert.False(result.EvaluatedSuccessfully);
        Assert.Equal(error, result.Error);
    }

    /// <summary>
    /// From 0x1A 0xF8: unsigned gives 0x1AF8 = 6904; little-endian signed reads 0xF81A = 63514,
    /// minus 65536 gives -2022; 4 bits from bit position 4 give 0xF, the same as 0x1AF8 shifted
    /// right by 4 and masked to 4 bits.
    /// </summary>
    [Theory]
    [InlineData("<IsSignedValue>false</IsSignedValue>", 0x1AF8)]
    [InlineData("<IsSignedValue>true</IsSignedValue><ByteOrder>LittleEndian</ByteOrder>", -2022)]
    [InlineData("<IsSignedValue>false</IsSignedValue><BitPosition>4</BitPosition><NumberOfBits>4</NumberOfBits>", 0xF)]
    public void AValueGivenOnlyBySizeAndSignednessIsDecoded(string elements, double expected)
    {
        var value = new ValueInDidResponse(Node($"<DidResponse><Name>Value</Name><SizeInBytes>2</SizeInBytes>{elements}</DidResponse>"));

        var result = value.EvaluateDidResponse(new byte[] { 0x1A, 0xF8 });

        Assert.True(result.EvaluatedSuccessfully);
        Assert.Equal(expected, result.AsNumericValue);
    }

    /// <summary>
    /// Upper case with underscores and mixed case are both read, and "+" joins flags into one
    /// value.
    /// </summary>
    [Theory]
    [InlineData("ALWAYS", WhenToSendDidRequest.Always)]
    [InlineData("AFTER_MODE_22", WhenToSendDidRequest.AfterMode22)]
    [InlineData("After_Finished_Coding_Job + ALWAYS", WhenToSendDidRequest.AfterFinishedCodingJob | WhenToSendDidRequest.Always)]
    public void ReadsWhenADidIsToBeRequested(string text, WhenToSendDidRequest expected)
    {
        Assert.Equal(expected, DidDefinition.WhenToSendDidRequestFromString(text));
    }

    /// <summary>
    /// Cases: no DidValue; a DidValue without the 0x prefix and no Name; a negative
    /// StartByteOffset.
    /// </summary>
    [Theory]
    [InlineData("<UdsDid><Name>No id</Name></UdsDid>")]
    [InlineData("<UdsDid><DidValue>F40C</DidValue><PhysicalAddressing><OutgoingRequestAddress>0x7E0</OutgoingRequestAddress></PhysicalAddressing></UdsDid>")]
    [InlineData("<UdsDid><DidValue>0xF40C</DidValue><DidResponse><StartByteOffset>-1</StartByteOffset></DidResponse></UdsDid>")]
    public void AnIncompleteDidDefinitionIsRejected(string xml)
    {
        Assert.Throws<VehicleTypeDefinitionInvalidException>(() => new DidDefinition(Node(xml)));
    }

    [Fact]
    public void SavesAndLoadsThePidLibrary()
    {
        // The library is fetched, added to and set back on the storing object.
        var stored = new CustomObdiiStoringClass();
        var library = stored.GetPidLibrary();
        library.Add(new ObdiiCustom(0x0C, "((A * 256) + B) / 4", "Engine speed", "rpm"));
        stored.SetPidLibrary(library);
        var text = new StringBuilder();
        using (var writer = XmlWriter.Create(text))
        {
            // SaveAsXml writes inside an element the caller opens, so "Obdii" is written around
            // it.
            writer.WriteStartElement("Obdii");
            stored.SaveAsXml(writer, false);
            writer.WriteEndElement();
        }

        var document = new XmlDocument();
        document.LoadXml(text.ToString());
        var loaded = new CustomObdiiStoringClass();
        loaded.LoadFromXml(document.DocumentElement!, LoadedXmlFileSource.File);

        var customPids = stored.GetPidLibrary().OfType<ObdiiCustom>().ToList();
        // The stored library holds 14 custom PIDs after the add; the loaded library's first 14
        // must equal them in order, and Take leaves room for more entries after them.
        Assert.Equal(14, customPids.Count);
        Assert.Equal(customPids, loaded.GetPidLibrary().OfType<ObdiiCustom>().Take(14));
        var engineSpeed = loaded.GetPidLibrary().OfType<ObdiiCustom>().Single(p => p.Pid == 0x0C);
        // After 0x41 and the PID byte, A = 0x1A = 26 and B = 0xF8 = 248, so ((26 * 256) + 248) / 4
        // = 6904 / 4 = 1726.
        engineSpeed.InterpretRawResponseData(new byte[] { 0x41, 0x0C, 0x1A, 0xF8 });
        Assert.Equal(ObdiiCustomResultState.Success, engineSpeed.CustomResultState);
        Assert.Equal(1726.0, engineSpeed.Result);
    }

    /// <summary>
    /// Cases: PID 0x1FF (511), a PID that is not a number, a formula ending in an operator, and no
    /// Description element.
    /// </summary>
    [Theory]
    [InlineData("<Pid Type='Custom'><PidNumber>0x1FF</PidNumber><Description>d</Description><Formula>A</Formula><Units>V</Units></Pid>", ObdiiCustomXmlErrorType.PidToLarge)]
    [InlineData("<Pid Type='Custom'><PidNumber>zz</PidNumber><Description>d</Description><Formula>A</Formula><Units>V</Units></Pid>", ObdiiCustomXmlErrorType.PidFormatError)]
    [InlineData("<Pid Type='Custom'><PidNumber>12</PidNumber><Description>d</Description><Formula>A +</Formula><Units>V</Units></Pid>", ObdiiCustomXmlErrorType.FormulaSyntaxError)]
    [InlineData("<Pid Type='Custom'><PidNumber>12</PidNumber><Formula>A</Formula><Units>V</Units></Pid>", ObdiiCustomXmlErrorType.NullNodeValue)]
    public void ACustomPidThatCannotBeReadIsReported(string xml, ObdiiCustomXmlErrorType error)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);

        // A failed read returns null and gives its reason in details.Type.
        var pid = ObdiiCustom.CreateFromXml(document.DocumentElement!, ObdiiPropertySet.Package, out var details);

        Assert.Null(pid);
        Assert.Equal(error, details.Type);
    }

    [Fact]
    public void ACustomPidAnswerTooShortForItsFormulaIsNotEvaluated()
    {
        var pid = new ObdiiCustom(0x0C, "((A * 256) + B) / 4", "Engine speed", "rpm");

        // Only one data byte follows the mode and PID bytes, while the formula also needs B.
        pid.InterpretRawResponseData(new byte[] { 0x41, 0x0C, 0x1A });

        Assert.Equal(ObdiiCustomResultState.InsufficientBytesInResponse, pid.CustomResultState);
    }

    [Fact]
    public void WritesTheIso15765ConfigurationToJsonAndReadsItBack()
    {
        var standard = AdvancedConfiguration.GetDefaultNvhPlugInConfiguration();
        // GetTempFileName creates an empty file, which Save then overwrites; finally deletes it
        // even when an assertion fails.
        var file = Path.GetTempFileName();
        try
        {
            standard.Save(file);
            var loaded = AdvancedConfiguration.Load(file);

            // Comparing the two JSON texts checks the whole round trip, not only the fields
            // asserted after it.
            Assert.Equal(standard.ToJson(), loaded.ToJson());
            Assert.Equal(4, loaded.Iso15765Configurations.Count);
            var wwh = loaded.WwhObdIso15765Configurations.First();
            Assert.Equal(CanIdSize.CanIdWith29Bits, wwh.CanIdSizeForConnection);
            Assert.Equal(new[] { WwhObdDidType.EngineSpeed, WwhObdDidType.RoadSpeed, WwhObdDidType.Vin }, wwh.DataIdentifiers.Select(d => d.Type).ToArray());
            Assert.Equal(0x18DB33F1, wwh.DefaultBroadcastAddress.Address);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ADeepClonedIso15765ConfigurationKeepsItsMaximumEcuDetectionCount()
    {
        // Only Name and the count are set, so the clone is checked on the count alone.
        var configuration = new Iso15765AdvancedConfiguration { Name = "11-bit CAN-Bus", MaximumEcuDetectionCount = 2 };

        Assert.Equal(2, configuration.DeepClone().MaximumEcuDetectionCount);
    }

    [Fact]
    public void AConfigurationWithAnUnknownCanIdSizeIsRejected()
    {
        // Swapping the quoted ExtendedId value for text naming no CAN ID size makes FromJson throw
        // rather than fall back to a default.
        var json = AdvancedConfiguration.GetStandardConfiguration().ToJson().Replace("\"ExtendedId\"", "\"Twelve bits\"");

        Assert.Throws<InvalidConfigurationException>(() => AdvancedConfiguration.FromJson(json));
    }

    private static NamedNode Node(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml("<Root>" + xml + "</Root>");
        // The fragment is wrapped in a Root element so it parses as a document, and its own
        // element comes back as the first child.
        return VehicleTypesXmlReader.LoadVehicleTypes(document).FirstChild;
    }
}
