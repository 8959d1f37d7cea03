/*
 * Wraps one RP1210 J1939 client connection. CreateConnection opens the vendor DLL and connects
 * with the J1939 protocol string, adding an auto-format suffix when device information is given.
 * It then sends the echo setting and tries to claim a J1939 source address before returning the
 * connection. The filter methods send RP1210 commands that decide which frames reach ReadMessage,
 * which reads into one reused buffer. ReadMessage and SendPgnRequest share the cached source
 * address: when the library reports the address lost, they clear it, reclaim an address and retry.
 * Dispose disconnects and then releases the library.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common;
using Velbebex.VehicleCommunications.Rp1210.Exceptions;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Transmitted;
using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;
using PGNs = Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.PGNs;

namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
///  <para>
///   Manages an RP1210 connection for reading and sending J1939 messages.
///  </para>
///  <para>
///   Filtering must be taken into consideration when using this class for receiving messages. By
///   default, no messages will be passed through to the PC unless there is an active filter that
///   allows them to pass through. How messages are filtered depends on which filter type is
///   currently active, those being Inclusive or Exclusive (default). You can make any message
///   type pass through the filter by e.g. calling <see cref="SetAllFilterStatesToPass"/> and
///   <see cref="UseExclusiveFiltering"/>. Or you could setup a filter to pass a message type
///   using the <see cref="AugmentMessageFiltering"/> method after calling
///   <see cref="UseInclusiveFiltering"/>, where the supplied <see cref="J1939FilterParameters"/>
///   instance designates which message type you wish to pass.
///  </para>
/// </summary>
public sealed class J1939Connection : IDisposable
{
   /// <summary>
   /// Measured from the field initializer, which runs when the constructor runs, right after
   /// ClientConnect succeeds and before the address claim; it uses the local clock.
   /// </summary>
   public TimeSpan TimeSinceDeviceConnectionEstablished => DateTimeOffset.Now - deviceConnectionEstablishedTime;

   public bool MessageEchoingEnabled
   {
      get => messageEchoingEnabled;
      set
      {
         // The command is sent only on a real change, and the flag is updated only after it
         // succeeds, so a throwing SendCommand leaves the flag as it was.
         if (value != messageEchoingEnabled)
         {
            enableMessageEchoing(value);
            messageEchoingEnabled = value;
         }
      }
   }

   /// <summary>
   /// Valid connection ids are 0 to 127 inclusive: 3 passes, while 128 or any negative value is
   /// treated as a failure code.
   /// </summary>
   public static bool GetIsValidConnectionResult(int connectionResult)
   {
      return (connectionResult >= 0) && (connectionResult <= 127);
   }

   public static J1939Connection CreateConnection
   (
      IRp1210Library library,
      string rp1210DllFilename,
      int deviceId,
      DeviceInformation? deviceInformation)
   {
      short connectionResult;

      try
      {
         library.OpenLibrary(rp1210DllFilename);

         var protocolConnectionString =
            Rp1210ProtocolConnectionStringConverter.Convert(Rp1210ProtocolConnection.J1939);

         // The auto-format suffix is appended only when device information is supplied; with null
         // the plain J1939 string is used.
         var autoFormatSettingSupported = deviceInformation != null;

         if (autoFormatSettingSupported)
         {
            protocolConnectionString +=
               Rp1210ProtocolConnectionStringConverter.CreateAutoFormatIfSupported(
                  deviceInformation!.VendorInformation);
         }

         connectionResult =
            library.ClientConnect((short)deviceId, protocolConnectionString, 0, 0, 0);

         if (GetIsValidConnectionResult(connectionResult))
         {
            var connection = new J1939Connection(library, connectionResult);
            // Pushes the initial false echo state to the device explicitly, because the property
            // setter sends a command only when the value changes.
            connection.enableMessageEchoing(connection.MessageEchoingEnabled);

            // A null result is accepted here; tryEnsureSourceAddressClaimed retries the claim
            // later, before the next send or after an address-lost read.
            connection.cachedVinSourceAddress = connection.readAndCacheVinFromSpecifiedEcu();

            return connection;
         }
         else
         {
            throw new ClientConnectFailedException(connectionResult);
         }
      }
      catch (Exception)
      {
         // Any failure, from opening the DLL through the echo command or address claim, disposes
         // the library before rethrowing, so the caller never owns it after a failed create.
         library.Dispose();
         throw;
      }
   }

   public void SetAllFilterStatesToPass()
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      tryThrowSendCommandFailed(
         library.SendCommand(Rp1210Command.CLIENT_MESSAGE_FILTERING_CONTROL_PASS_ALL, connectionId));
   }

   public void SetAllFiltersStatesToDiscard()
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      tryThrowSendCommandFailed(
         library.SendCommand(Rp1210Command.CLIENT_MESSAGE_FILTER_CONTROL_DISCARD_ALL, connectionId));
   }

   public void UseInclusiveFiltering() => SetFilterType(Rp1210bFilterType.Inclusive);

   public void UseExclusiveFiltering() => SetFilterType(Rp1210bFilterType.Exclusive);

   public void SetFilterType(Rp1210bFilterType filterType)
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      byte[]? commandPayload;

      // Only Inclusive maps to payload 0; Exclusive and any other value map to 1.
      switch (filterType)
      {
         case Rp1210bFilterType.Inclusive:
            commandPayload = [0];
            break;

         default:
            commandPayload = [1];
            break;
      }

      tryThrowSendCommandFailed(
         library.SendCommand(Rp1210Command.PASS_MESSAGE_FILTER_TYPE, connectionId, commandPayload));
   }

   public void AugmentMessageFiltering(J1939FilterParameters filterParameters)
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      // Each call adds one more filter on the device; filters accumulate rather than replace one
      // another.
      var commandPayload = filterParameters.GetJ1939FilterFrame();

      sendJ1939FilterCommand(commandPayload);
   }

   public void SetFiltersToAllowRpmVehicleSpeedAndVinMessagesToBeReceived()
   {
      // Inclusive mode is set first so that only the PGNs added below pass. One parameters object
      // is reused, which works because each AugmentMessageFiltering call serializes the frame and
      // sends it before the PGN is changed.
      UseInclusiveFiltering();

      var filterParameters = new J1939FilterParameters
      {
         ParameterGroupNumber = (int)PGNs.CruiseControlAndVehicleSpeed
      };
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.EngineSpeedAndTorque;
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.Ecm1;
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.TransmissionFluidsTemperature1;
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.TransmissionFluidsTemperature2;
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.Vin;
      this.AugmentMessageFiltering(filterParameters);

      filterParameters.ParameterGroupNumber = (int)PGNs.Pin;
      this.AugmentMessageFiltering(filterParameters);
   }

   public ClientInfo GetHardwareStatus()
   {
      // Unlike the other public methods, this one has no disposed check. The buffer keeps its full
      // size even if fewer bytes end up being requested.
      var hardwareStatus = new byte[ClientInfo.DataSize];

      var remainingBytesToRead = hardwareStatus.Length;
      int protocolConnectionStatusCode;

      var retry = false;

      do
      {
         protocolConnectionStatusCode = library.GetHardwareStatus(
            connectionId,
            hardwareStatus,
            (short)remainingBytesToRead,
            0);

         var result = (Rp1210ErrorCode)protocolConnectionStatusCode;

         // On a byte-count error the requested length shrinks by 2 and the call is retried. For
         // example, a size of 16 tries 16, 14, 12 and so on, while a size of 5 tries 5, 3, 1 and
         // stops when the count would drop to -1. Bytes past the accepted count stay zero.
         if (result == Rp1210ErrorCode.ERR_HARDWARE_OPERATION_OR_BYTE_COUNT)
         {
            remainingBytesToRead -= 2;
            retry = remainingBytesToRead > 0;
         }
         else
         {
            retry = false;
         }
      } while (retry);

      // The last status code decides the outcome, so running out of sizes throws with that
      // byte-count error.
      tryThrowGetHardwareStatusFailed(protocolConnectionStatusCode);

      return new ClientInfo(hardwareStatus);
   }

   public ReceivedJ1939Message? ReadMessage()
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      int bytesRead;

      while (true)
      {
         bytesRead = library.ReadMessage(connectionId, messageInputBuffer,
            (short)messageInputBuffer.Length, 0);

         // An address-lost error arrives as a negative return. The cache is cleared and a new
         // address claimed, throwing if none can be had, and then the read is repeated; every
         // other result leaves the loop.
         if (bytesRead != -(int)Rp1210ErrorCode.ERR_ADDRESS_LOST)
         {
            break;
         }

         cachedVinSourceAddress = null;
         tryEnsureSourceAddressClaimed(throwOnFailure: true);
      }

      // Zero bytes means no message was waiting, which is reported as null rather than as an
      // error.
      if (bytesRead == 0)
      {
         return null;
      }

      if (bytesRead < 0)
      {
         // The code is negated back to a positive error number; since it is nonzero here, this
         // always throws.
         tryThrowReadMessageFailed(-bytesRead);
      }

      var numberOfBytesReadIncludingMessageStatus = bytesRead;

      return ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(
         messageInputBuffer, numberOfBytesReadIncludingMessageStatus, MessageEchoingEnabled);
   }

   /// <returns><c>true</c> if a message requesting the VIN was successfully sent</returns>
   public bool SendVinRequest() =>
      SendPgnRequest((int)PGNs.Vin, 6) == 0;

   /// <returns><c>true</c> if a message requesting the PIN was successfully sent</returns>
   public bool SendPinRequest() =>
      SendPgnRequest((int)PGNs.Pin, 6) == 0;

   /// <returns><c>true</c> if the VIN request, and the PIN request when asked for, were sent</returns>
   public bool SendVinAndOptionallyPinRequest(bool alsoRequestPin) =>
      SendVinRequest() && (!alsoRequestPin || SendPinRequest());

   public int SendPgnRequest
      (int pgn, int messagePriority = 6)
   {
      var returnValue = 0;

      do
      {
         // Throws J1939AddressClaimFailedException when no address can be claimed, so the source
         // address used below is never null.
         tryEnsureSourceAddressClaimed(throwOnFailure: true);

         // The requested PGN goes in as three little-endian bytes; for example, 0x01F2A3 becomes
         // A3 F2 01.
         var messageData = new List<byte>(3)
         {
            (byte)(pgn & 0xff),
            (byte)( (pgn >> 8) & 0xff),
            (byte)( (pgn >> 16) & 0xff)
         };

         var j1939Message = new J1939MessageForTransmission()
         {
            ParameterGroupNumber = (int)PGNs.Request,
            HowToSendLargerMessages = J1939TransportType.Normal,
            MessagePriority = messagePriority,
            SourceAddress = cachedVinSourceAddress!.Value,
            Data = messageData.ToArray()
         };

         j1939Message.SetDestinationAddressToBroadcast();

         var canMessageToSend = j1939Message.ToArray();

         returnValue = library.SendMessage(connectionId, canMessageToSend, 0, 0);

         // Only an address-lost result clears the cache, which makes the loop claim a new address
         // and resend. Any other code, success or failure, ends the loop and is returned to the
         // caller.
         if (returnValue == (int)Rp1210ErrorCode.ERR_ADDRESS_LOST)
         {
            cachedVinSourceAddress = null;
         }
      } while (cachedVinSourceAddress == null);

      // Tracing happens only after a successful send of a VIN or PIN request; the final argument,
      // 1 or 2, tells the two apart.
      if (returnValue == 0)
      {
         if (pgn == (int)J1939Messages.Received.PGNs.Vin)
         {
            Tracer.WriteInfo(
               nameof(J1939Messages) + nameof(PGNs.Vin),
               string.Empty,
               true,
               false,
               Names.RadulCommon.RadulProductName,
               nameof(J1939Connection) + nameof(SendPgnRequest),
               1);
         }

         if (pgn == (int)J1939Messages.Received.PGNs.Pin)
         {
            Tracer.WriteInfo(
               nameof(J1939Messages) + nameof(PGNs.Pin),
               string.Empty,
               true,
               false,
               Names.RadulCommon.RadulProductName,
               nameof(J1939Connection) + nameof(SendPgnRequest),
               2);
         }
      }

      return returnValue;
   }

   public void Dispose()
   {
      // isDisposed is set first so that repeated calls do nothing, even if disconnecting throws.
      if (!isDisposed)
      {
         isDisposed = true;

         try
         {
            // A negative connectionId means no client is connected, so ClientDisconnect is
            // skipped.
            if (connectionId >= 0)
            {
               //  disconnect
               library.ClientDisconnect(connectionId);

               connectionId = -1;
            }
         }
         finally
         {
            // The finally block releases the library even when ClientDisconnect throws.
            library?.Dispose();
            library = null;
         }
      }
   }

   /// <summary>
   /// Private, so instances come only from CreateConnection, which sets them up after a successful
   /// connect.
   /// </summary>
   private J1939Connection(IRp1210Library library, short connectionId)
   {
      this.library = library;
      this.connectionId = connectionId;
   }

   /// <summary>
   /// Builds an inclusive range; for example, 0xF8 to 0xFD yields six values. A start greater than
   /// stop yields an empty list.
   /// </summary>
   private static List<int> getRangeList(int start, int stop)
   {
      if (start > stop)
      {
         return [];
      }

      var returnValue = new List<int>(stop - start + 1);

      for (var value = start; value <= stop; ++value)
      {
         returnValue.Add(value);
      }

      return returnValue;
   }

   /// <summary>
   /// Any nonzero RP1210 return counts as failure and is carried in the exception.
   /// </summary>
   private static void tryThrowSendCommandFailed(int returnValue)
   {
      if (returnValue != 0)
      {
         throw new SendCommandFailedException(returnValue);
      }
   }

   private static void tryThrowGetHardwareStatusFailed(int returnValue)
   {
      if (returnValue != 0)
      {
         throw new GetHardwareStatusFailedException(returnValue);
      }
   }

   private static void tryThrowReadMessageFailed(int returnValue)
   {
      if (returnValue != 0)
      {
         throw new ReadMessagesFailedException(returnValue);
      }
   }

   /// <summary>
   /// The frame length is passed explicitly alongside the filter bytes.
   /// </summary>
   private void sendJ1939FilterCommand(byte[] commandMessage) =>
      tryThrowSendCommandFailed(library.SendCommand(
         Rp1210Command.CLIENT_MESSAGE_FILTERING_CONTROL_ADD_J1939_MESSAGE_FILTER, connectionId,
         commandMessage, (short)commandMessage.Length));

   private void enableMessageEchoing(bool enable)
   {
      ObjectDisposedException.ThrowIf(isDisposed, this);

      // The payload is a single byte: 1 turns echoing on and 0 turns it off.
      var commandPayload = new byte[1];
      switch (enable)
      {
         case true:
            commandPayload[0] = 1;
            break;

         default:
            commandPayload[0] = 0;
            break;
      }

      tryThrowSendCommandFailed(
         library.SendCommand(Rp1210Command.ECHO_TRANSMITTED_MESSAGES, connectionId, commandPayload));
   }

   private bool trySendAddressClaim(int sourceAddress)
   {
      // Only 0x00 to 0xFD are accepted; anything else throws before any command is sent.
      if (sourceAddress is < 0 or > 0xfd)
      {
         throw new ArgumentException(
            $"{nameof(sourceAddress)} is not a valid source address for claiming. The " +
               $"valid range of addresses spans 0x{0x00:X2} to 0xFD.",
            nameof(sourceAddress));
      }

      // BlockUntilDone makes the command return only once the claim has finished, so the return
      // code reflects the claim's outcome.
      var addressClaimFrame = new J1939AddressClaimFrame
      {
         AddressToClaim = sourceAddress,
         BlockUntilDone = true,
         EcuName =
         {
            ArbitraryAddressCapable = true,
            IndustryGroup = IndustryGroup.Global,
            VehicleSystemInstance = 0, VehicleSystem = 0x7F, Function = 0xFF, FunctionInstance = 0,
            EcuInstance = 0, ManufacturerCode = 0x30, IdentityNumber = 0
         }
      };

      var commandBytes = addressClaimFrame.ToArray();
      var result = library.SendCommand(Rp1210Command.PROTECT_J1939_ADDRESS, connectionId, commandBytes);

      // A failed claim returns false instead of throwing, so the caller can move on to another
      // address.
      return result == 0;
   }

   private int? readAndCacheVinFromSpecifiedEcu()
   {
      // Only claims a source address and returns it. The scan tries 0x80 to 0xF7 first, then 0x00
      // to 0x7F, then 0xF8 to 0xFD, stopping at the first success. That is 120 + 128 + 6 = 254
      // addresses at most, covering all of 0x00 to 0xFD.
      var addressesForScan = getRangeList(0x80, 0xF7);
      var actualSourceAddress = scanForVinWithAddressFromList(addressesForScan);

      if (actualSourceAddress != null)
      {
         return actualSourceAddress;
      }

      addressesForScan = getRangeList(0x00, 0x7F);
      actualSourceAddress = scanForVinWithAddressFromList(addressesForScan);

      if (actualSourceAddress != null)
      {
         return actualSourceAddress;
      }

      addressesForScan = getRangeList(0xF8, 0xFD);
      actualSourceAddress = scanForVinWithAddressFromList(addressesForScan);

      return actualSourceAddress;
   }

   private int? scanForVinWithAddressFromList(List<int> addressesForScan)
   {
      // Picks addresses at random without replacement, so each is tried once at most. The passed
      // list is consumed in the process, and null is returned when it runs out.
      while (addressesForScan.Count > 0)
      {
         var index = random.Next(addressesForScan.Count);
         var sourceAddress = addressesForScan[index];

         if (trySendAddressClaim(sourceAddress))
         {
            return sourceAddress;
         }

         addressesForScan.RemoveAt(index);
      }

      return null;
   }

   private bool tryEnsureSourceAddressClaimed(bool throwOnFailure)
   {
      // A cached address is trusted as it is; a new scan runs only after a clear or a failed
      // earlier claim.
      if (cachedVinSourceAddress.HasValue)
      {
         return true;
      }

      cachedVinSourceAddress = readAndCacheVinFromSpecifiedEcu();
      var addressClaimed = cachedVinSourceAddress.HasValue;

      if (!addressClaimed && throwOnFailure)
      {
         throw new J1939AddressClaimFailedException("No J1939 source address could be claimed.");
      }

      return addressClaimed;
   }

   /// <summary>
   /// Set once when the instance is constructed.
   /// </summary>
   private readonly DateTimeOffset deviceConnectionEstablishedTime = DateTimeOffset.Now;

   private IRp1210Library? library;

   private bool isDisposed;
   /// <summary>
   /// Null means no source address is currently claimed; it is cleared whenever the library reports
   /// the address lost.
   /// </summary>
   private int? cachedVinSourceAddress;
   /// <summary>
   /// -1 marks no connection; the constructor replaces it, and Dispose restores it after
   /// disconnecting.
   /// </summary>
   private short connectionId = -1;
   private bool messageEchoingEnabled = false;
   /// <summary>
   /// Shared by every ReadMessage call, so each read overwrites the previous contents.
   /// </summary>
   private readonly byte[] messageInputBuffer = new byte[ReceivedJ1939Message.MessageInputBufferSize];
   /// <summary>
   /// Static, so one generator serves the address scans of every connection.
   /// </summary>
   private static readonly Random random = new();
}
