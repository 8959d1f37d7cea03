using System;
using System.Linq;
using System.Text;
using Velbebex.VehicleCommunications.Rp1210;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.PreferredVehicleSpeed;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Transmitted;
using Xunit;

namespace Velbebex.VehicleCommunications.Tests;

/// <summary>L8: J1939 frames as RP1210_ReadMessage gives them, decoded; frames the program sends.</summary>
public class J1939DecodingTests
{
    /// <summary>timestamp (4), [echo], PGN (3, little endian), priority, source, destination, data</summary>
    private static byte[] Frame(int pgn, byte[] data, bool echo = false, byte source = 0x00)
    {
        // The four timestamp bytes are big endian: 0, 0, 1, 2 reads as 0x0102 = 258. The echo byte
        // comes next only when echo is set.
        var header = new byte[] { 0, 0, 1, 2 }.Concat(echo ? new byte[] { 0 } : Array.Empty<byte>());
        // The PGN goes low byte first, then priority 6, the source, and destination 0xFF.
        return header.Concat(new[] { (byte)pgn, (byte)(pgn >> 8), (byte)(pgn >> 16), (byte)6, source, (byte)0xFF }).Concat(data).ToArray();
    }

    private static ReceivedJ1939Message Decode(byte[] frame, bool echo = false) =>
        ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(frame, frame.Length, echo);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DecodesEngineSpeedAndTheAddressesWithOrWithoutEchoByte(bool echo)
    {
        // EEC1 engine speed is in data bytes 3 and 4, low byte first: 0x3E40 = 15936, at 1/8 rpm
        // per bit 1992 rpm.
        var message = Decode(Frame(0xF004, new byte[] { 0xF0, 0x7D, 0x7D, 0x40, 0x3E, 0x00, 0xF0, 0x7D }, echo, 0x17), echo);

        var eec1 = Assert.IsType<ElectronicEngineController1Message>(message);
        Assert.Equal(0x3E40 / 8f, eec1.Rpm);
        Assert.Equal((0x17, 0xFF, 0x0102u), (eec1.SourceAddress, eec1.DestinationAddress, eec1.TimestampAsInteger));
        Assert.False(eec1.IsEchoedMessage);
    }

    [Fact]
    public void DecodesRoadSpeedsAndTheVehicleIdentification()
    {
        // CCVS speed is in bytes 1 and 2: 0x6480 = 25728, at 1/256 km/h per bit 100.5.
        Assert.Equal(100.5f, Assert.IsType<CruiseControlAndVehicleSpeed>(Decode(Frame(0xFEF1, new byte[] { 0, 0x80, 0x64, 0, 0, 0, 0, 0 }))).PreferredVehicleSpeedInKph);
        // The tachograph speed is in bytes 6 and 7: 0x3200 / 256 = 50.
        Assert.Equal(50f, Assert.IsType<TachographMessage>(Decode(Frame(0xFE6C, new byte[] { 0, 0, 0, 0, 0, 0, 0x00, 0x32 }))).PreferredVehicleSpeedInKph);
        Assert.Equal(20f, Assert.IsType<WheelSpeedInformationMessage>(Decode(Frame(0xFEBF, new byte[] { 0x00, 0x14, 0, 0, 0, 0, 0, 0 }))).PreferredVehicleSpeedInKph);
        // Both wheel fields hold 0x0A00 = 2560, which is 20 km/h at 1/128 per bit.
        Assert.Equal(20f, Assert.IsType<HighResolutionWheelSpeedMessage>(Decode(Frame(0xFE6E, new byte[] { 0x00, 0x0A, 0x00, 0x0A, 0, 0, 0, 0 }))).PreferredVehicleSpeedInKph);
        // The VIN ends at the first '*'; the bytes after it are dropped.
        var vin = Assert.IsType<VehicleIdentificationMessage>(Decode(Frame(0xFEEC, Encoding.ASCII.GetBytes("1VBTEST0000000001*padding"))));
        Assert.Equal("1VBTEST0000000001", vin.VehicleIdentificationNumber);
    }

    [Fact]
    public void UnknownOrShortFramesAreUnknownMessages()
    {
        Assert.IsType<UnknownJ1939Message>(Decode(Frame(0xFECA, new byte[] { 1, 2, 3 })));
        // Six bytes end inside the header.
        Assert.IsType<UnknownJ1939Message>(Decode(new byte[] { 0, 0, 0, 1, 0x04, 0xF0 }));
        // Twelve bytes built without an echo byte are read as an echoed frame, so every field
        // shifts by one.
        Assert.IsType<UnknownJ1939Message>(Decode(Frame(0xF004, new byte[8], echo: false).Take(11).ToArray().Concat(new byte[] { 7 }).ToArray(), echo: true));
    }

    [Fact]
    public void TheValidatorRejectsSpeedsAndEngineSpeedsOutOfRange()
    {
        // 0xFA00 / 256 = 250.0 km/h is accepted, and one bit more is refused, so 250 is the
        // inclusive limit.
        Assert.True(ReceivedJ1939MessageValidator.MainMessageFieldsValid(Decode(Frame(0xFEF1, new byte[] { 0, 0x00, 0xFA, 0, 0, 0, 0, 0 }))));
        Assert.False(ReceivedJ1939MessageValidator.MainMessageFieldsValid(Decode(Frame(0xFEF1, new byte[] { 0, 0x01, 0xFA, 0, 0, 0, 0, 0 }))));
        // 0xFB00 / 8 = 8032 rpm is refused.
        Assert.False(ReceivedJ1939MessageValidator.MainMessageFieldsValid(Decode(Frame(0xF004, new byte[] { 0, 0, 0, 0x00, 0xFB, 0, 0, 0 }))));
    }

    [Fact]
    public void TheSpeedExtractorKeepsToTheMostPreferredMessageTypeSeen()
    {
        // The order sets preference: CCVS over Tach. Types not listed give no speed.
        var extractor = new J1939VehicleSpeedExtractor(new[] { "CCVS", "Tach" });
        var tachograph = Decode(Frame(0xFE6C, new byte[] { 0, 0, 0, 0, 0, 0, 0x00, 0x32 }));
        var ccvs = Decode(Frame(0xFEF1, new byte[] { 0, 0x00, 0x40, 0, 0, 0, 0, 0 }));

        // No CCVS has been seen yet, so the tachograph speed is used.
        Assert.Equal(50f, extractor.GetVehicleSpeedFromPreferredMessageType(tachograph, false));
        // 0x4000 / 256 = 64 km/h; true asks for mph.
        Assert.Equal(64f * 0.621371f, extractor.GetVehicleSpeedFromPreferredMessageType(ccvs, true));
        // Once a CCVS has been seen, the lower-ranked tachograph gives null.
        Assert.Null(extractor.GetVehicleSpeedFromPreferredMessageType(tachograph, false));
        Assert.Null(extractor.GetVehicleSpeedFromPreferredMessageType(Decode(Frame(0xFEBF, new byte[8])), false));
        // With no list, any speed message is used.
        Assert.Equal(50f, new J1939VehicleSpeedExtractor(null).GetVehicleSpeedFromPreferredMessageType(tachograph, false));
    }

    [Fact]
    public void AddressClaimAndRequestFramesCarryTheNameAndThePgn()
    {
        var claim = new J1939AddressClaimFrame
        {
            AddressToClaim = 0xF9,
            BlockUntilDone = true,
            EcuName = { ArbitraryAddressCapable = true, IndustryGroup = IndustryGroup.OnHighwayEquipment, VehicleSystem = 0x7F, Function = 0xFF, ManufacturerCode = 0x30, IdentityNumber = 0x12345 },
        };

        var bytes = claim.ToArray();

        // The address comes first, then the NAME low byte first. Identity 0x12345 and manufacturer
        // 0x30 << 21 give 0x06012345. Vehicle system 0x7F << 1 gives 0xFE. Bit 7 plus industry
        // group 1 << 4 gives 0x90. The last byte is BlockUntilDone, written as 0x00 when true.
        Assert.Equal(new byte[] { 0xF9, 0x45, 0x23, 0x01, 0x06, 0x00, 0xFF, 0xFE, 0x90, 0x00 }, bytes);
        var back = J1939AddressClaimFrame.FromArray(bytes);
        Assert.Equal((0xF9, true, 0x30, 0x12345, IndustryGroup.OnHighwayEquipment), (back.AddressToClaim, back.BlockUntilDone, back.EcuName.ManufacturerCode, back.EcuName.IdentityNumber, back.EcuName.IndustryGroup));
        // Function holds one byte, so 0x100 is out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => new EcuName { Function = 0x100 });

        var request = new J1939MessageForTransmission { ParameterGroupNumber = ParameterGroupNumbers.Request, HowToSendLargerMessages = J1939TransportType.Normal, MessagePriority = 6, SourceAddress = 0xF9, Data = new byte[] { 0xEC, 0xFE, 0x00 } };
        request.SetDestinationAddressToBroadcast();
        // PGN 0xEA00 low byte first, then priority 6, source 0xF9, destination 0xFF. The data is
        // the requested PGN 0xFEEC, also low byte first.
        Assert.Equal(new byte[] { 0x00, 0xEA, 0x00, 0x06, 0xF9, 0xFF, 0xEC, 0xFE, 0x00 }, request.ToArray());
        // 0xFF, the broadcast destination set above, is refused as a source.
        Assert.Throws<ArgumentException>(() => request.SourceAddress = 0xFF);
    }
}
