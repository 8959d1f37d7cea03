using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Xunit;

namespace Velbebex.Automotive.Tests;

/// <summary>L9 over the ELM327 stand-in (stubs/elm327/libelm327adapter.so) on a pseudo-terminal, opened as a serial port.</summary>
public sealed class ElmTests : IDisposable
{
    private readonly string port;

    public ElmTests()
    {
        Vehicle.Reset();
        var name = new StringBuilder(256);
        Assert.Equal(0, elm327_start(name, name.Capacity));
        port = name.ToString();
    }

    public void Dispose() => elm327_stop();

    [Fact]
    public void StreamsEngineAndRoadSpeedFromAnElm327Adapter()
    {
        var descriptor = new ElmInterfaceDescriptor(port);
        using var handler = Vehicle.StartHandler(new VciAndProtocol(descriptor, descriptor.SelectableProtocols.Single()));

        var values = Vehicle.Stream(handler, "Engine speed", "Road speed");

        Assert.Equal(Vehicle.Rpm, values["Engine speed"]);
        Assert.Equal(Vehicle.SpeedKph, values["Road speed"]);
        Assert.Equal("ELM327 v1.5", handler.VciName);
        Assert.Equal(Vehicle.Vin, handler.VehicleIdentificationNumber);
    }

    // N18: the VIN request (09 02) over the adapter gives the message's bytes, 49 02 01 and the VIN's 17 characters, from
    // the ELM327's multi-frame form (its byte count "014", then frames "0: ...", "1: ...", read as hex bytes, threw)
    [Fact]
    public void TheVinRequestReadsTheMultiFrameAnswer()
    {
        var descriptor = new ElmInterfaceDescriptor(port);
        using var elm = ElmInterface.ConnectToVehicleCommunicationInterface(new VciAndProtocol(descriptor, descriptor.SelectableProtocols.Single()));

        var answer = elm.SendPidRequest(new Velbebex.Automotive.OBD.Commands.ObdiiVin());

        Assert.Equal(new byte[] { 0x49, 0x02, 0x01 }.Concat(Encoding.ASCII.GetBytes(Vehicle.Vin)), answer);
    }

    // a "NO DATA" answer (a PID the vehicle lacks, or a VIN it does not give) keeps the adapter's port: the next request is answered
    [Fact]
    public void TheAdapterStaysConnectedAfterANoDataAnswer()
    {
        var descriptor = new ElmInterfaceDescriptor(port);
        using var elm = ElmInterface.ConnectToVehicleCommunicationInterface(new VciAndProtocol(descriptor, descriptor.SelectableProtocols.Single()));

        var noData = Assert.ThrowsAny<Exception>(() => elm.SendPidRequest(new Velbebex.Automotive.OBD.Commands.ObdiiPidsSupportedRequest(0x40)));

        Assert.Equal("ElmProtocolException", noData.GetType().Name);
        Assert.Equal(new byte[] { 0x49, 0x02, 0x01 }.Concat(Encoding.ASCII.GetBytes(Vehicle.Vin)), elm.SendPidRequest(new Velbebex.Automotive.OBD.Commands.ObdiiVin()));
    }

    // the adapter's battery voltage answer ("12.6V") is read as its number: the battery check passes at 12.6 V and fails at 4 V
    [Fact]
    public void TheBatteryCheckReadsTheAdaptersVoltage()
    {
        var descriptor = new ElmInterfaceDescriptor(port);
        using var elm = ElmInterface.ConnectToVehicleCommunicationInterface(new VciAndProtocol(descriptor, descriptor.SelectableProtocols.Single()));

        elm.CheckVehicleBattery();

        Environment.SetEnvironmentVariable("VCI_STUB_VBATT_MV", "4000");
        Assert.Throws<ObdiiVehicleNotConnectedException>(() => elm.CheckVehicleBattery());
    }

    // a request left unanswered (here the adapter's connection cancelled) fails PidRequest when the caller does not catch timeouts
    [Fact]
    public void AnUnansweredPidRequestFailsWhenTimeoutsAreNotCaught()
    {
        var descriptor = new ElmInterfaceDescriptor(port);
        using var elm = ElmInterface.ConnectToVehicleCommunicationInterface(new VciAndProtocol(descriptor, descriptor.SelectableProtocols.Single()));

        ElmInterface.CancellationSource.Cancel();

        Assert.Throws<VehicleMessagingException>(() => elm.PidRequest(new Velbebex.Automotive.OBD.Commands.ObdiiPidsSupportedRequest(), false));
    }

    [DllImport("libelm327adapter")]
    private static extern int elm327_start(StringBuilder port, int size);

    [DllImport("libelm327adapter")]
    private static extern void elm327_stop();
}
