/*
 * Drives an ELM327 adapter over a serial port. A static factory builds an instance whose
 * constructor probes baud rates, initialises the adapter and detects the vehicle protocol; after
 * that, PID, VIN and battery-voltage requests are sent as text commands and their replies parsed
 * into bytes. Every request passes through SendRequest, which writes the command plus a carriage
 * return and keeps reading until CheckAndFilterResponse sees a complete reply or the timeout
 * passes. Reply lines are classified into a static ElmError shared by all instances, and a NoData
 * line surfaces as ElmProtocolException. Each helper raises a static Interlocked counter on entry
 * and lowers it on exit, so MethodExecuting reports whether any call is in progress.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.OBD.ELM327;

public sealed class ElmInterface : ObdiiVehicleCommunicationInterface
{
    /// <summary>
    /// The prompt the adapter prints when it is ready; a reply counts as complete only when its
    /// last line ends with it.
    /// </summary>
    private const string _terminationSequence = ">";

    /// <summary>
    /// Appended to every command written, and the character that replies are split on.
    /// </summary>
    private const string _lineEnding = "\r";

    /// <summary>
    /// Multi-frame data lines look like '0: 49 02 01 ...'; ParseResponse parses only what follows
    /// this separator's first character.
    /// </summary>
    private const string _lineResponseSeparator = ": ";

    // ReSharper disable once RedundantDefaultMemberInitializer
    private static int _methodExecuting = 0;

    /// <summary>
    /// Token from CancellationSource at construction, checked before each connection attempt and
    /// after each serial read.
    /// </summary>
    private readonly CancellationToken _cancellationToken;

    private readonly ObdiiProtocol _obdiiProtocol;
    /// <summary>
    /// Null whenever no adapter is connected; ReleaseSerialPort nulls it, and IsOpen tests only
    /// this reference.
    /// </summary>
    private SerialPort? _serialPort;

    /// <summary>
    /// Result of the last classified reply line, static and so shared by every instance; it starts
    /// as MisunderstoodCommand, which the constructor's retry tests.
    /// </summary>
    private static ElmError _elmError = ElmError.MisunderstoodCommand;

    /// <summary>
    /// Failure is silent. If no baud rate works, the constructor returns with _serialPort null. If
    /// later setup throws, the exception is traced and the port released, so callers check IsOpen
    /// instead of catching.
    /// </summary>
    private ElmInterface(string portName, CancellationToken cancellationToken)
    {
        IncrementMethodExecuting();
        try
        {
            _cancellationToken = cancellationToken;
            try
            {
                // Baud rates are tried as 38400, then 9600, then 115200, stopping at the first on
                // which the adapter answers its identification request; each failed attempt
                // releases its port.
                if (!ConnectToElm(portName, 38400) && !ConnectToElm(portName, 9600))
                    ConnectToElm(portName, 115200);

                if (_serialPort is null)
                    return;

                var commandRequest = new CommandElmRequest();
                SendElmRequest(commandRequest, timeout: 500);
                // Resent once, only if the shared error state still reads MisunderstoodCommand
                // after the first attempt.
                if (_elmError == ElmError.MisunderstoodCommand)
                    SendElmRequest(commandRequest, timeout: 500);

                var emptyRequest = new EmptyElmRequest();
                SendElmRequest(emptyRequest, timeout: 500);

                var pidsSupportedRequest = new ObdiiPidsSupportedRequest();
                // The returned bytes are discarded. A missing reply, a NoData line or a reply that
                // fails validation throws, and the catch below then releases the port.
                SendPidRequest(pidsSupportedRequest);

                var protocolDetectRequest = new ProtocolDetectRequest();
                if (!SendElmRequest(protocolDetectRequest, timeout: 500))
                    throw new Exception(StringTable.Lookup(18703));

                // Reached only after detection succeeds; on every earlier exit _obdiiProtocol
                // keeps its default value.
                _obdiiProtocol = protocolDetectRequest.Result;
            }
            catch (Exception exception)
            {
                VciCommunicationHandler.TraceException(StringTable.Lookup(18652), exception);
                ReleaseSerialPort();
            }
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// True while at least one method of any instance is running, because the counter is static.
    /// </summary>
    public static bool MethodExecuting => _methodExecuting > 0;

    /// <summary>
    /// Replaced by each ConnectToVehicleCommunicationInterface call; the instance keeps the token
    /// it was given, so cancelling that source stops that instance.
    /// </summary>
    public static CancellationTokenSource CancellationSource { get; private set; } = new();

    public override ObdiiProtocol ObdiiProtocol => _obdiiProtocol;

    protected override float BatteryVoltage
    {
        get
        {
            IncrementMethodExecuting();
            try
            {
                var voltage = 0f;
                var elmRequest = new BatteryVoltageRequest();
                // A failed voltage request throws instead of returning zero.
                if (!SendElmRequest(elmRequest, timeout: 500))
                    throw new Exception("Could not read the supply battery voltage");

                voltage = elmRequest.Result;
                return voltage;
            }
            finally
            {
                DecrementMethodExecuting();
            }
        }
    }

    /// <summary>
    /// Reflects only whether a port object is held, not SerialPort.IsOpen; it turns false once
    /// ReleaseSerialPort runs after a failure.
    /// </summary>
    private bool IsOpen
    {
        get => _serialPort is not null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static void IncrementMethodExecuting() => Interlocked.Increment(ref _methodExecuting);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static void DecrementMethodExecuting() => Interlocked.Decrement(ref _methodExecuting);

    /// <summary>
    /// Throws ElmProtocolException exactly when the last classified line was NoData; otherwise it
    /// returns.
    /// </summary>
    private static void ThrowOnNoData()
    {
        IncrementMethodExecuting();
        try
        {
            if (_elmError != ElmError.NoData)
                return;
            throw new ElmProtocolException();
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Maps one reply line to an ElmError by exact comparison with lookup strings. A recognised
    /// error or no-data line sets the state and returns null. Any other line sets Ok and is
    /// returned unchanged, unless it starts with lookup 20059, which throws.
    /// </summary>
    private static string? ElmErrorToString(string response)
    {
        IncrementMethodExecuting();
        try
        {
            if (response == StringTable.Lookup(20264) || response == StringTable.Lookup(20266))
                _elmError = ElmError.ActivityAlert;
            else if (response == StringTable.Lookup(20210))
                _elmError = ElmError.BufferFull;
            else if (response == StringTable.Lookup(20202))
                _elmError = ElmError.BusBusy;
            else if (response == StringTable.Lookup(20188))
                _elmError = ElmError.BusError;
            else if (response == StringTable.Lookup(20166))
                _elmError = ElmError.CanError;
            else if (response == StringTable.Lookup(20198) || response == StringTable.Lookup(20150))
                _elmError = ElmError.DataError;
            else if (response == StringTable.Lookup(20115))
                _elmError = ElmError.FeedbackError;
            else if (response == StringTable.Lookup(20100))
                _elmError = ElmError.LowPowerAlert;
            else if (response == StringTable.Lookup(20109))
                _elmError = ElmError.LowVoltageReset;
            else if (response == StringTable.Lookup(20168))
                _elmError = ElmError.RxError;
            else if (response == string.Empty || response == StringTable.Lookup(20153) ||
                     response == StringTable.Lookup(20129) || response == StringTable.Lookup(20137))
                _elmError = ElmError.NoData;
            else
            {
                // This exception escapes CheckAndFilterResponse; SendRequest catches it like any
                // non-protocol exception and releases the port.
                if (response.StartsWith(StringTable.Lookup(20059), StringComparison.Ordinal))
                    throw new NotSupportedException(response);

                _elmError = ElmError.Ok;
                return response;
            }

            return null;
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Decodes the first length bytes as ASCII and splits on carriage returns, dropping empty
    /// entries, so '41 0C 1A F8\r\r&gt;' yields '41 0C 1A F8' and '&gt;'.
    /// </summary>
    public static string[] DivideResponseIntoLines(byte[] response, int length)
    {
        IncrementMethodExecuting();
        try
        {
            return Encoding.ASCII.GetString(response, 0, length).Split(_lineEnding.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Returns the data lines of a complete reply, or null when the reply is still incomplete or
    /// holds no data line; completeness needs at least two lines with the prompt ending the last.
    /// </summary>
    public static string[]? CheckAndFilterResponse(byte[] bResponse, int length)
    {
        IncrementMethodExecuting();
        try
        {
            var lines = DivideResponseIntoLines(bResponse, length);

            // For '41 0C 1A F8\r\r>', the '>' line is empty after stripping and is skipped, while
            // the data line classifies as Ok and is kept.
            if (lines.Length > 1 &&
                lines[lines.Length - 1].EndsWith(_terminationSequence, StringComparison.Ordinal))
            {
                var responseList = new List<string>();
                foreach (var line in lines)
                {
                    var newLine = line.Replace(_lineEnding, string.Empty).Replace(_terminationSequence, string.Empty);

                    // Empty remnants such as a bare prompt, and lines equal to '7F 01 12', are
                    // skipped before classification, so they neither change the error state nor
                    // count as data.
                    if (string.IsNullOrEmpty(newLine) || newLine == "7F 01 12") continue;
                    var responseLine = ElmErrorToString(newLine);
                    // The first NoData line throws, even if earlier lines already held data.
                    ThrowOnNoData();
                    if (!string.IsNullOrEmpty(responseLine))
                        responseList.Add(responseLine);
                }

                if (responseList.Count > 0)
                    return responseList.ToArray();
            }

            // Reached for incomplete replies, which SendRequest keeps reading for, and for
            // complete replies with no data line; the joined text is used only for the trace.
            var responseString = string.Empty;
            foreach (var line in lines)
            {
                responseString += line;
            }

            if (_elmError != ElmError.Ok && _elmError != ElmError.MisunderstoodCommand)
                Trace.WriteLine(
                    $"ELM327 in Unexpected Error Response for  '{responseString}': {_elmError}");
            return null;
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Starts a fresh CancellationSource, then builds an instance only for an
    /// ElmInterfaceDescriptor. An instance whose port did not stay open is disposed and null
    /// returned, as is any other descriptor type.
    /// </summary>
    public static ElmInterface? ConnectToVehicleCommunicationInterface(VciAndProtocol vciAndProtocol)
    {
        CancellationSource = new CancellationTokenSource();
        if (vciAndProtocol.VehicleCommunicationInterfaceDescriptor is Velbebex.Automotive.VehicleCommunicationInterface.ElmInterfaceDescriptor elmInterfaceDescriptor)
        {
            var vci = new ElmInterface(elmInterfaceDescriptor.SerialPortName, CancellationSource.Token);
            if (vci.IsOpen)
                return vci;
            vci.Dispose();
        }

        return null;
    }

    /// <summary>
    /// Concatenates the hex bytes of all lines. For '0: 49 02 01', IndexOf finds ': ' at 1, the
    /// substring from 2 is ' 49 02 01', and the split gives 0x49, 0x02, 0x01. A line without the
    /// separator gives -1 + 1 = 0 and is parsed whole.
    /// </summary>
    public static byte[]? ParseResponse(string[] response, IObdiiModeLowerRequest request)
    {
        IncrementMethodExecuting();
        try
        {
            var bytes = new List<byte>();

            foreach (var line in response)
            {
                if (line.Length == 3 && response.Length > 1)
                    continue; // the byte count ("014") before the indexed frames ("0: 49 02 01 ...") of a multi-frame answer

                var lineList = new List<byte>();
                var hexStrings = line.Substring(line.IndexOf(_lineResponseSeparator, StringComparison.Ordinal) + 1).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // byte.Parse throws FormatException on any token that is not hexadecimal, ending
                // the whole parse.
                foreach (var hexString in hexStrings)
                    lineList.Add(byte.Parse(hexString, System.Globalization.NumberStyles.AllowHexSpecifier,
                        System.Globalization.CultureInfo.InvariantCulture));

                bytes.AddRange(lineList);
            }

            // VIN-readable requests replace the byte list with their ModifyResponse result before
            // validation.
            if (request is IVinReadable)
                bytes = ((IVinReadable)request).ModifyResponse(bytes);

            // A reply the request rejects throws instead of returning null.
            if (request.ValidateResponse(bytes))
                return bytes.ToArray();
            throw new VehicleMessagingException("ELM Message did not Validate with Request");
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Requires an open port and writes the mode and PID as two-digit upper-case hex around a
    /// lookup separator, so mode 1 and PID 0x0C give '01', the separator, then '0C'. A missing
    /// reply throws VehicleMessagingException.
    /// </summary>
    public override byte[]? SendPidRequest(IObdiiPidLowerRequest request)
    {
        IncrementMethodExecuting();
        try
        {
            if (_serialPort is null || !_serialPort.IsOpen)
                throw new PassThruException();

            var command = $"{(byte)request.TestMode:X2}{StringTable.Lookup(19857)}{request.Pid:X2}";

            var lines = SendRequest(command, VehicleConstants.InitialRequestTimeout);

            if (lines != null)
                // Parse the response
                return ParseResponse(lines, request);
            throw new VehicleMessagingException("ELM Message did not Respond to Command");
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Runs only when OBD-II acquisition is enabled. A null reply or any exception is traced as a
    /// slow response and leaves VehicleId unchanged.
    /// </summary>
    public override void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported)
    {
        IncrementMethodExecuting();
        try
        {
            if (!enabledVinAcquisitionMethods.HasFlag(VinAcquisitionMethods.Obdii))
                return;
            try
            {
                var vinPid = new ObdiiVin();
                // The VIN request is given the protocol detected at connection.
                vinPid.SetParameters(new object[] { _obdiiProtocol });
                var response = SendPidRequest(vinPid);

                if (response is not null)
                {
                    vinPid.InterpretRawResponseData(response);
                    VehicleId = vinPid.Result;
                }
                else
                    Trace.WriteLine("Slow Response");
            }
            catch (Exception exception)
            {
                VciCommunicationHandler.TraceException("Slow Response", exception);
            }
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Returns the request's own ParseRx verdict; the lines passed in are null if the exchange
    /// timed out, was cancelled or failed.
    /// </summary>
    public bool SendElmRequest(IElmRequest request, int timeout)
    {
        IncrementMethodExecuting();
        try
        {
            var lines = SendRequest(request.Tx, timeout);
            return request.ParseRx(lines);
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Tries the given port name and, when it ends with SwitchToNextDiscoverableSerialPort, the
    /// same name without its last character. A candidate connects only if it opens and answers the
    /// identification request, whose result becomes Name; otherwise the finally block releases it.
    /// </summary>
    private bool ConnectToElm(string settings, int baudRate)
    {
        IncrementMethodExecuting();
        try
        {
            var open = false;
            // A cancelled token releases any held port and reports failure without opening
            // anything.
            if (_cancellationToken.IsCancellationRequested)
            {
                ReleaseSerialPort();
                return open;
            }

            var portList = new List<string>(2)
            {
                settings,
            };
            if (settings.EndsWith(Constants.ELM327Ports.SwitchToNextDiscoverableSerialPort))
                portList.Add(settings.Substring(0, settings.Length - 1));

            while (!open && portList.Count > 0)
            {
                var portName = portList.ExtractAt(0);

                // 8 data bits, no parity and one stop bit at the requested baud rate.
                _serialPort = new SerialPort
                {
                    PortName = portName,
                    BaudRate = baudRate,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One,
                    WriteTimeout = VehicleConstants.InitialRequestTimeout
                };

                try
                {
                    _serialPort.Open();
                    var elmDeviceIdRequest = new ElmStringRequest();
                    if (_serialPort.IsOpen)
                        if (SendElmRequest(elmDeviceIdRequest, VehicleConstants.InitialRequestTimeout))
                        {
                            Name = elmDeviceIdRequest.Result;
                            open = true;
                        }
                }
                catch (Exception exception)
                {
                    VciCommunicationHandler.TraceException($"Failed to open {portName} deleting it...", exception);
                }
                finally
                {
                    if (!open)
                        ReleaseSerialPort();
                }
            }

            return open;
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Writes one command and polls the port, re-checking the whole accumulated buffer after every
    /// read so the first complete reply is returned. Null means timeout, cancellation or a failure.
    /// </summary>
    private string[]? SendRequest(string data, int timeout)
    {
        IncrementMethodExecuting();
        try
        {
            try
            {
                _serialPort.WriteTimeout = timeout;

                // The read timeout is fixed; the timeout argument bounds the write and the overall
                // polling loop.
                _serialPort.ReadTimeout = 2111;

                Tracer.WriteVerbose($">> Request submitted to OBD interface: {data}");

                _serialPort.Write(data + _lineEnding);

                var stopWatch = Stopwatch.StartNew();

                var resBytes = new byte[1024];

                var bytesLength = 0;

                do
                {
                    // Reads only what is already buffered, appending at the current length, so
                    // partial chunks join into one reply.
                    bytesLength += _serialPort.Read(resBytes, bytesLength, _serialPort.BytesToRead);

                    if (_cancellationToken.IsCancellationRequested)
                        return null;

                    // Returns at very first response. (Nothing after '>')
                    var response = CheckAndFilterResponse(resBytes, bytesLength);
                    // Inside a do-while, continue jumps to the loop condition, so reading resumes
                    // until the elapsed time exceeds timeout.
                    if (response is null) continue;
                    foreach (var line in response)
                        Tracer.WriteVerbose($"<< Response from OBD interface: {line}");

                    return response;
                } while (stopWatch.ElapsedMilliseconds <= timeout);
            }
            catch (Exception exception)
            {
                VciCommunicationHandler.TraceException("ELM Interface: SendRequest Exception:", exception);
                // Only ElmProtocolException, raised for NoData, reaches callers; any other
                // exception releases the port and makes IsOpen false.
                if (exception is ElmProtocolException)
                    throw;
                ReleaseSerialPort();
            }

            return null;
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The port is released only on explicit disposal.
        if (disposing)
            ReleaseSerialPort();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Clears Name together with the port. With no port held it only clears Name, so repeated calls
    /// do no further work.
    /// </summary>
    private void ReleaseSerialPort()
    {
        IncrementMethodExecuting();
        try
        {
            Name = null;
            var sp = _serialPort;
            if (sp is not null)
                sp.Dispose();
            _serialPort = null;
        }
        catch (Exception exception)
        {
            VciCommunicationHandler.TraceException($"", exception);
        }
        finally
        {
            DecrementMethodExecuting();
        }
    }

    /// <summary>
    /// Classification of reply lines: ElmErrorToString assigns Ok, NoData and the alert and error
    /// values, and MisunderstoodCommand is the initial state.
    /// </summary>
    public enum ElmError
    {
        Ok,
        ActivityAlert,
        BufferFull,
        BusBusy,
        BusError,
        CanError,
        DataError,
        FeedbackError,
        LowPowerAlert,
        LowVoltageReset,
        NoData,
        RxError,
        Stopped,
        UnableToConnect,
        MisunderstoodCommand,
        ElmDisconnected
    }
}
