/*
 * Reads UDS data identifiers (DIDs) over an ISO 15765 pass-through channel and turns the response
 * payloads into OBD values or a VIN. StartFilters merges the configured reception filters with one
 * filter per physical DID definition and starts each one that has no active equivalent.
 * SendAnyDidRequests and AcquireVin walk the enabled DID definitions, send each one through
 * SendDidRequest and evaluate the configured values in the returned payload. Each evaluation
 * outcome passes through a per-value logging throttle whose timestamps sit in a dictionary shared
 * by those paths. The base-class PID hooks return null for this protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using TorleLia;
using QuavoRix;
using Velbebex.Common;
using Velbebex.Collections.Generic;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
using Velbebex.Automotive.Vin;
using AcceptedMessagesFilter = Velbebex.Automotive.VehicleTypeDefinitions.PassThru.AcceptedMessagesFilter;

namespace Velbebex.Automotive.OBD.J2534.Protocols;

public partial class UdsIso15765 : Iso15765Base
{
  // -- FIELDS -------------------------------------------------------------------
  private readonly TimeSpan _DidStringValueTraceLogInterval = TimeSpan.FromMinutes(1);
  /// <summary>
  /// Holds the time an evaluation message was last logged for each value definition;
  /// EnoughTimeHasPassedSinceLastLoggingOf reads it and MaybeInformUsersOfFailedDeviceResponse
  /// overwrites it.
  /// </summary>
  private readonly Dictionary<ValueInDidResponse, DateTimeOffset> _DidStringValueTraceLogging = new();

  // -- PROPERTIES AND INDEXERS --------------------------------------------------

  // -- CONSTRUCTORS AND FINALIZERS ----------------------------------------------
  internal UdsIso15765(IPassThruApi api,
                       uint deviceHandle,
                       UdsIso15765AdvancedConfiguration configuration,
                       J2534MessageSendingThrottle messageThrottle) :
    base(api, deviceHandle, messageThrottle, configuration)
  {}

  // -- INTERFACES, DELEGATES AND EVENTS -----------------------------------------

  // -- ENUMS, CLASSES, STRUCTS --------------------------------------------------

  // -- METHODS ------------------------------------------------------------------
  internal UdsIso15765AdvancedConfiguration AdvancedConfiguration()
  {
    // Relies on Configuration holding the UdsIso15765AdvancedConfiguration passed in by the
    // constructor; any other type would make this cast throw InvalidCastException.
    return (UdsIso15765AdvancedConfiguration)Configuration;
  }

  /// <summary>
  /// Returns the first filter error other than ERR_NOT_UNIQUE, which aborts the remaining filters;
  /// a not-unique result only logs a warning and the loop moves on to the next filter.
  /// </summary>
  public PassThruError StartFilters()
  {
    // ToList makes a new list, so the DID-derived filters added next do not go into the
    // configuration's own collection.
    List<AcceptedMessagesFilter> messageFilters = AdvancedConfiguration().PassThruConnection.MessageFilters.ToList();
    BuildUpListOfPossibleMessageReceptionFiltersForUds(messageFilters);

    foreach (AcceptedMessagesFilter filter in messageFilters)
    {
      // Skips the start when an equivalent filter is already active, so repeated calls or
      // duplicate entries in the list do not start a second copy.
      var advancedConfig = filter.ToAdvancedConfigurationEquivalent();
      // The pattern both captures the result and requires it to be non-null; a null result is
      // passed over like a success.
      if (!EquivalentFilterAlreadyActive(advancedConfig) &&
           StartFilter(advancedConfig) is var passThruError and not null)
      {
        if (passThruError is not PassThruError.STATUS_NOERROR)
        {
          if (passThruError is PassThruError.ERR_NOT_UNIQUE)
          {
            Tracer.WriteWarning($"{filter.FlowControlAddress:X3} (flow control) and {filter.AcceptedResponseAddress:X3} (accepted response) either conflict " +
                                $"with another filter, or the combination is invalid and fails to meet ISO 15765 requirements.", Validation.ErrorMessageSplitter, true, false);
          }
          else
          {
            return passThruError.Value; // We dare not let a message-filter error occur on UDS
          }
        }
      }
    }

    // Reached when every filter was skipped, started, or reported only ERR_NOT_UNIQUE.
    return PassThruError.STATUS_NOERROR;
  }

  /// <summary>
  /// Sends one ReadDataByIdentifier request and returns a copy of the data from the first response
  /// whose DID matches; returns null when no functional address is configured, no reader is
  /// obtained or no matching response arrives.
  /// </summary>
  public byte[]? SendDidRequest(DidDefinition definition)
  {
    byte[]? diagnosticPayload = null;

    // A functional request needs the configured functional address, so without it the request is
    // never sent.
    if (definition.UseFunctionalRequest && AdvancedConfiguration().PassThruConnection.FunctionalRequestAddress is null)
    {
      return null;
    }

    // Functional requests use only the shared functional address, while physical requests build
    // the address from the definition's own CAN ID size and outgoing address.
    CanAddress canId = definition.UseFunctionalRequest ?
                       new CanAddress(AdvancedConfiguration().PassThruConnection.FunctionalRequestAddress) :
                       new CanAddress(definition.PhysicalRequestCanIdSize, definition.OutgoingRequestAddress);

    PassThruMessage udsMessageRequest = CreateUdsReadDataByIdentifierRequest(canId, definition.DidValue, null);
    J2534MessageReader reader = SendAndGetReader(udsMessageRequest, 125U, 125U, true, true);
    PassThruMessage? responseMessage;

    while ((responseMessage = reader?.ReadMessage()).HasValue) // while is preferred over if, so we can continue for not-our-response messages
    {
      // For physical requests, frames from any CAN ID other than the expected response address are
      // skipped rather than ending the read.
      if (definition.UsePhysicalRequest && responseMessage.Value.ReceivedMessageCanId != definition.IncomingResponseAddress)
      {
        continue;
      }

      UdsDidResponseData? didResponse = responseMessage.Value.GetSingleUdsDidResponseValue();
      // The DID in the response must equal the requested one, so a response that belongs to
      // another request is passed over.
      if (didResponse is not null && (int)didResponse.Did == definition.DidValue)
      {
        // ToArray copies the response data, so the returned bytes do not share storage with the
        // message.
        diagnosticPayload = didResponse.ResponseData.ToArray();
        break;
      }
    }

    return diagnosticPayload;
  }

  /// <summary>
  /// Gathers OBD values from every enabled definition flagged for the PID support check; vin starts
  /// empty and is set only by TrySaveVinAndOrGetObdValue through the ref argument.
  /// </summary>
  public IEnumerable<ObdiiBase<double>> SendAnyDidRequests(out string vin)
  {
    EvaluatedDidResponse evaluationResult = default;
    List<ObdiiBase<double>> obdResponses = new();
    vin = string.Empty;

    foreach (DidDefinition definition in AdvancedConfiguration().UdsProtocol.DidDefinitions)
    {
      if (definition.Enabled && definition.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.PidSupportCheck))
      {
        byte[]? diagnosticPayload = SendDidRequest(definition);

        if (diagnosticPayload is not null)
        {
          foreach (ValueInDidResponse valueInDidResponse in definition.ValuesInResponse)
          {
            // Each value definition reads its own part of the same payload, so one response can
            // yield several OBD values.
            evaluationResult = valueInDidResponse.EvaluateDidResponse(diagnosticPayload);
            // Logging runs for successful and failed evaluations alike and is limited by the
            // per-value throttle.
            MaybeInformUsersOfFailedDeviceResponse(definition, valueInDidResponse, evaluationResult, diagnosticPayload.Length);

            if (evaluationResult.EvaluatedSuccessfully)
            {
              // A successful evaluation may yield a VIN, an OBD value, or both; only non-null OBD
              // values go into the result.
              ObdiiBase<double>? obd = TrySaveVinAndOrGetObdValue(evaluationResult, valueInDidResponse, ref vin);

              if (obd is not null)
              {
                obdResponses.Add(obd);
              }
            }
          }
        }
      }
    }

    return obdResponses;
  }

  /// <summary>
  /// Returns the first VIN that passes validation from a string value of a VIN-acquisition
  /// definition; returns null when none does.
  /// </summary>
  public override string? AcquireVin()
  {
    EvaluatedDidResponse evaluationResult = default;
    string? vin = null;

    foreach (DidDefinition definition in AdvancedConfiguration().UdsProtocol.DidDefinitions)
    {
      if (definition.Enabled && definition.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.VinAcquisition))
      {
        // Type matching ignores case and whitespace, so a type of " String " also counts as a
        // string value.
        IEnumerable<ValueInDidResponse> didValues = definition.ValuesInResponse.Where(dv => dv.Type.RemoveWhitespace().Equals("string", StringComparison.OrdinalIgnoreCase));

        // A request goes out only for definitions that declare at least one string value, which
        // avoids traffic that could not produce a VIN.
        if (didValues.Any())
        {
          byte[]? diagnosticPayload = SendDidRequest(definition);

          if (diagnosticPayload is not null)
          {
            foreach (ValueInDidResponse valueInDidResponse in didValues)
            {
              evaluationResult = valueInDidResponse.EvaluateDidResponse(diagnosticPayload);
              MaybeInformUsersOfFailedDeviceResponse(definition, valueInDidResponse, evaluationResult, diagnosticPayload.Length);

              if (evaluationResult.EvaluatedSuccessfully)
              {
                // A value that fails validation gives null, and the search continues with the next
                // value or definition.
                vin = TryGettingSaneVinFrom(evaluationResult);

                if (vin is not null)
                {
                  return vin;
                }
              }
            }
          }
        }
      }
    }

    // Reached only with vin still null, because any valid VIN returns earlier.
    return vin;
  }

  internal override byte[]? ExtractPayload(PassThruMessage message) => null; // Unused for UDS

  internal override PassThruMessage? CreatePidRequestMessage(byte serviceId, byte dtcValue, bool useExtendedAddressing)
  {
    return null; // Not relevant for the UDS protocol
  }

  // -- UTILITY code ---------------------------------------------------------------------

  private static string FormatDidEvaluationMessage(EvaluatedDidResponse didResult, int messageLength)
  {
    // Fallback text for any DidEvaluationError value that has no case below.
    string traceAndLogMessage = "ERROR: Unanticipated misadventure during J2534 ECU response evaluation. Throttle that message on your way out, Bertram.";

    switch (didResult.Error)
    {
      case DidEvaluationError.Successful:
        traceAndLogMessage = "Successfully evaluated DID message.";
        break;

      case DidEvaluationError.ExpressionNotUnderstood:
        traceAndLogMessage = "ERROR: An expression defined under J2534.ReceivedDataLengthConstraints.ValueExtractionExpression appears to be the cause.";
        break;

      case DidEvaluationError.SizeOfReceivedResponseDataInsufficient:
        // Only this message includes the response length, which is the payload byte count passed
        // in by the callers.
        traceAndLogMessage = $"ERROR: Configuration requires more bytes in the response data than what the server provided. This message length = {messageLength}.";
        break;

      case DidEvaluationError.DeclaredSizeInBytesInsufficient:
        traceAndLogMessage = "ERROR: Configuration requires more bytes in the response data than what's declared in the received message.";
        break;

      case DidEvaluationError.ExpressionEvaluationFailed:
        traceAndLogMessage = "ERROR: Unable to parse data value from ECU response. Investigate if DID request is sufficient or expression is faulty." +
                             "\n\nResolve by changing 'ValueExtractionExpression' or 'IncomingResponseDidSize' in [ProtocolSpecificSettings] to allow " +
                             "Protocols.UdsIso15765 more flexibility. Delete/rename Settings.exml to re-create from default.";
        break;

      case DidEvaluationError.OverflowOccurred:
        traceAndLogMessage = "ERROR: Data length defined as too high for reading bytes in the total received response data.";
        break;

      case DidEvaluationError.ResponseDataWasNull:
        traceAndLogMessage = "ERROR: Given a faulty response to evaluate against.";
        break;

      case DidEvaluationError.ScalingExpressionNotUnderstood:
        traceAndLogMessage = "ERROR: A configured expression for scaling evaluated data has problems.";
        break;

      case DidEvaluationError.OverflowOccurredDuringScaling:
        traceAndLogMessage = "ERROR: Configured scaling expression threw an arithmetic overflow during evaluation.";
        break;

      case DidEvaluationError.ScalingExpressionEvaluationFailed:
        traceAndLogMessage = "ERROR: Configured scaling expression failed to run.";
        break;
    }

    return traceAndLogMessage;
  }

  /// <summary>
  /// Converts the evaluated value to text, removes trailing control characters and validates it as
  /// a VIN; it logs a warning and returns null when issues are detected.
  /// </summary>
  private static string? TryGettingSaneVinFrom(EvaluatedDidResponse evalValue)
  {
    // Fine "value" result ...
    string? vin = null;

    string? rawText = evalValue.ToString();
    // Removes only trailing characters with codes up to 31; for example "ABC\r\n" becomes "ABC",
    // while leading or embedded control characters stay.
    string? trimmedValue = rawText is null ? null : rawText.TrimEnd(c => c <= 31);
    // A null text becomes empty, so the validator always gets a string and reports the problems it
    // finds.
    trimmedValue ??= string.Empty;

    if (new VinValidator(trimmedValue) is var validation && validation.IssuesDetected)
    {
      Tracer.WriteWarning(BuildVinErrorMessageFrom(validation), Validation.ErrorMessageSplitter, true, false);
    }
    else
    {
      vin = validation.Vin;
    }

    return vin;
  }

  /// <summary>
  /// Lists the validator's detected faults in a one-line warning.
  /// </summary>
  private static string BuildVinErrorMessageFrom(VinValidator validator)
  {
    List<string> faultList = new(5);

    if (validator.ContainsDisallowedCharacters)
    {
      faultList.Add("contains disallowed chars");
    }

    if (validator.HasIncorrectLength)
    {
      faultList.Add("incorrect length");
    }

    string faults = "no detected problems";

    if (faultList.Count > 0)
    {
      // With both flags set the text becomes "no detected problems: contains disallowed chars,
      // incorrect length", followed by the clipping note below.
      faults += $": {faultList.Join(", ")}";
    }

    // This note is always appended because TryGettingSaneVinFrom trims trailing control characters
    // before validation.
    faults += " (non-printable chars clipped)";

    return $"Invalid VIN '{validator.Vin}' received with {faults}: Aborting.";
  }

  private static void TrimCrLfTerminatorsReplaceWithSpaces(string vinToValidate, int startIndex, ref bool sequenceAltered)
  {
    for (int i = startIndex; i < vinToValidate.Length; i++)
    {
      char vinPart = vinToValidate[i];

      if (vinPart is '\r' or '\n')
      {
        sequenceAltered = false;

        return;
      }
      else if (!vinPart.IsWhiteSpace())
      {
        break;
      }
    }
  }

  /// <summary>
  /// Adds a filter that pairs each physical definition's incoming response address with its
  /// outgoing request address, so StartFilters also covers addresses that are not in the
  /// connection's filter list.
  /// </summary>
  private void BuildUpListOfPossibleMessageReceptionFiltersForUds(List<AcceptedMessagesFilter> messageFilters)
  {
    foreach (DidDefinition definition in AdvancedConfiguration().UdsProtocol.DidDefinitions)
    {
      if (definition.UsePhysicalRequest)
      {
        AcceptedMessagesFilter didDefinedFilter = new(definition.IncomingResponseAddress,
                                                      definition.OutgoingRequestAddress,
                                                      definition.PhysicalRequestCanIdSize);
        messageFilters.Add(didDefinedFilter);
      }
    }
  }

  /// <summary>
  /// Allows logging when the value definition has never been logged or when at least the interval
  /// has passed since its last entry.
  /// </summary>
  private bool EnoughTimeHasPassedSinceLastLoggingOf(ValueInDidResponse valueDef, DateTimeOffset dateTime)
  {
    bool canProceedWithLogging = true;

    if (_DidStringValueTraceLogging.TryGetValue(valueDef, out DateTimeOffset lastLoggedDateTime))
    {
      // With a one-minute interval, a value last logged at 10:00:00 is blocked at 10:00:59 and
      // allowed again at 10:01:00.
      canProceedWithLogging = dateTime - lastLoggedDateTime >= _DidStringValueTraceLogInterval;
    }

    return canProceedWithLogging;
  }

  private void MaybeInformUsersOfFailedDeviceResponse(DidDefinition didDef, ValueInDidResponse didValue, EvaluatedDidResponse evalValue, int byteLength)
  {
    DateTimeOffset now = DateTimeOffset.UtcNow;

    if (EnoughTimeHasPassedSinceLastLoggingOf(didValue, now))
    {
      // The timestamp is stored before the message is written, so the next minute of evaluations
      // for this value stays silent whatever the outcome.
      _DidStringValueTraceLogging[didValue] = now;
      string? formatted = FormatDidEvaluationMessage(evalValue, byteLength);

      // Successful evaluations also log their result, with string results shown in quotes to tell
      // them apart from numeric ones.
      if (evalValue.EvaluatedSuccessfully)
      {
        if (evalValue.Value is string)
        {
          Tracer.WriteInfo($"DID value = {didDef.DidValue} did not evaluate for {didValue.Name}.\n{formatted}\n" +
                           $"String evaluation result was '{evalValue}'.", Validation.ErrorMessageSplitter, true, false);
        }
        else
        {
          Tracer.WriteInfo($"DID value = {didDef.DidValue} did not evaluate for {didValue.Name}.\n{formatted}\n" +
                           $"Nonstring evaluation result was {evalValue}", Validation.ErrorMessageSplitter, true, false);
        }
      }
      else
      {
        Tracer.WriteInfo($"DID value = {didDef.DidValue} did not evaluate for {didValue.Name}.\n{formatted}", Validation.ErrorMessageSplitter, true, false);
      }
    }
  }
}
