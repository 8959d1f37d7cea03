/*
 * Decodes a vehicle identification number from a VehicleInformation PID 2 response into an ASCII
 * string stored in Result. SetParameters must run first, because both InterpretRawResponseData and
 * ModifyResponse branch on the protocol it stores. For the 11-bit variants, only the nonzero bytes
 * at positions 3 and 4 of each five-byte group are kept. For ISO15765 and 29-bit, a two-byte
 * prefix and an optional 0x01 byte are dropped, and any other protocol throws. ModifyResponse is a
 * separate filter that acts only on 29-bit responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.Numerics;

namespace Velbebex.Automotive.OBD.Commands
{
    public class ObdiiVin : ObdiiBase<string>, IObdCommand, IVinReadable
    {
        private ObdiiProtocol _protocol;
        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.VehicleInformation; }
        }
        public override byte Pid
        {
            get { return 2; }
        }
        public override uint TimeoutInMilliseconds
        {
            get { return 500; }
        }
        public override string Name
        {
            get { return "OBD Test M9";}
        }
        public override string Formula 
        {
            get { throw new NotSupportedException(); }
        }

        public void SetParameters(object[] objects)
        {
            // Only objects[0] is read, and it must be a boxed ObdiiProtocol or the cast throws.
            _protocol = (ObdiiProtocol) objects[0];
        }
        public override void InterpretRawResponseData(ReadOnlySpan<byte> response)
        {
            switch (_protocol)
            {
                case ObdiiProtocol.Iso15765_11bit:
                case ObdiiProtocol.Iso15765_11bitCan29Filter:
                    // Only lengths of 30 plus a multiple of 14 go on, such as 30 or 44; a length
                    // of 31 returns early and leaves Result unchanged.
                    if ((response.Length - 30) % 14 != 0)
                        return;
                    // The first pass counts the bytes that will be kept so the array can be sized
                    // exactly; for indices 0 to 9, that means indices 3, 4, 8 and 9 when they are
                    // nonzero.
                    int count0 = 0;
                    for (int i0 = 0; i0 < response.Length; i0++)
                    {
                        if (i0 % 5 > 2 && response[i0] != 0x00)
                        {
                            count0++;
                        }
                    }
                    var trimmed0 = new byte[count0];
                    int count = 0;
                    for (int i = 0; i < response.Length; i++)
                    {
                        if (i % 5 > 2 && response[i] != 0x00)
                        {
                            trimmed0[count] = response[i];
                            count++;
                        }
                    }
                    Result = Encoding.ASCII.GetString(trimmed0);
                    break;
                case ObdiiProtocol.ISO15765:
                case ObdiiProtocol.Iso15765_29bit:
                    try
                    {
                        int byteIndex = 0;
                        var list = new List<byte>();
                        var resp = response;
                        for (int i = 0; i < resp.Length; i++)
                        {
                            var b = resp[i];
                            // Indices 0 and 1 are always dropped, and index 2 is dropped only if
                            // it equals 1, so {0x49, 0x02, 0x01, 0x31, 0x47} becomes "1G".
                            if (byteIndex > 1)
                            {
                                if (byteIndex == 2)
                                {
                                    if (b != 1)
                                        list.Add(b);
                                }
                                else
                                {
                                    list.Add(b);
                                }
                            }
                            byteIndex++;
                        }
                        var str = Encoding.ASCII.GetString(list.ToArray());
                        Result = str;
                    }
                    catch (Exception e)
                    {
                        // Any failure while parsing is rethrown with the original exception as its
                        // inner exception.
                        throw new Exception("Exception thrown parsing ISO 15765 VIN Response", e);
                    }
                    break;
                default:
                    throw new Exception("Unsupported protocol for VIN response");
            }
        }
        //The echoed bytes from DICE get dropped from the response
        public List<byte> ModifyResponse(List<byte> response )
        {
            if (_protocol == ObdiiProtocol.Iso15765_29bit)
            {
                // previousByteNumber is a rolling counter; a byte equal to it counts as an echo,
                // so [X, 0, A, 1, B] becomes [A, B].
                int previousByteNumber = 0;
                var modifiedResponse = new List<byte>();
                int byteNumber = 0;
                foreach (byte b in response)
                {
                    // Byte 0 is always dropped, and byte 14 is always kept even when it matches
                    // the counter.
                    if (byteNumber != 0)
                    {
                        if (byteNumber == 14)
                        {
                            modifiedResponse.Add(b);
                        }
                        else if (b == previousByteNumber) //Drop every set of echoed bytes as they come in, as long as the iterator matches
                        {
                            // After 0x1E the counter wraps back to 0 rather than going on to 0x1F.
                            if (previousByteNumber == 0x1E)
                            {
                                previousByteNumber = 0;
                            }
                            else
                            {
                                previousByteNumber++;
                            }                      
                        }
                        else //Otherwise, add as expected
                        {
                            modifiedResponse.Add(b);
                        }
                    }

                    byteNumber++;
                       
                }
                return modifiedResponse;
            }
            // For every other protocol, the same list instance is returned unchanged.
            return response;
        }
    }
}
