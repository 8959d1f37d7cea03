/*
 * Packs and unpacks an eight-byte ECU name whose fields occupy fixed bit ranges. FromArray splits
 * the bytes into fields, and ToArray packs the fields back, starting with the low bits of
 * IdentityNumber in byte 0. Both use the same layout, so a parsed array round-trips except for bit
 * 0 of byte 6, which is neither read nor kept. The integer setters reject values wider than their
 * bit width, so ToArray's masks never drop bits from an integer field.
 */
using System;

namespace Velbebex.VehicleCommunications.Rp1210
{
    public class EcuName
    {
        private bool _ArbitraryAddressCapable;

        private IndustryGroup _IndustryGroup;

        private int _VehicleSystemInstance;

        private int _VehicleSystem;

        private int _Function;

        private int _FunctionInstance;

        private int _EcuInstance;

        private int _ManufacturerCode;

        private int _IdentityNumber;

        public bool ArbitraryAddressCapable { get => _ArbitraryAddressCapable; set => _ArbitraryAddressCapable = value; }

        public IndustryGroup IndustryGroup { get => _IndustryGroup; set => _IndustryGroup = value; }

        public int VehicleSystemInstance
        {
            get => _VehicleSystemInstance;
            set
            {
                // _IsValidForMaxValueInBits returns true when the value is out of range. The
                // negation therefore stores the value only when it lies from 0 to 2^bits − 1, here
                // 0 to 15. Every other integer setter follows this pattern with its own width.
                if (!_IsValidForMaxValueInBits(value, 4))
                {
                    _VehicleSystemInstance = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(4)}', but was {value}");
            }
        }

        public int VehicleSystem
        {
            get => _VehicleSystem;
            set
            {
                if (!_IsValidForMaxValueInBits(value, 7))
                {
                    _VehicleSystem = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(7)}', but was {value}");
            }
        }

        public int Function
        {
            get => _Function;
            set
            {
                if(!_IsValidForMaxValueInBits(value, 8))
                {
                    _Function = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(8)}', but was {value}");
            }
         }

        public int FunctionInstance
        {
            get => _FunctionInstance;
            set
            {
                if (!_IsValidForMaxValueInBits(value, 5))
                {
                    _FunctionInstance = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(5)}', but was {value}");
            }
        }

        public int EcuInstance
        {
            get => _EcuInstance;
            set
            {
                if (!_IsValidForMaxValueInBits(value, 3))
                {
                    _EcuInstance = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(3)}', but was {value}");
            }
        }

        public int ManufacturerCode
        {
            get => _ManufacturerCode;
            set
            {
                if (!_IsValidForMaxValueInBits(value, 11))
                {
                    _ManufacturerCode = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(11)}', but was {value}");
            }
        }

        public int IdentityNumber
        {
            get => _IdentityNumber;
            set
            {
                if (!_IsValidForMaxValueInBits(value, 21))
                {
                    _IdentityNumber = value;
                    return;
                }
                throw new ArgumentOutOfRangeException($"Value should be smaller than '{_MaxValueFromBits(21)}', but was {value}");
            }
        }


        /// <summary>
        /// Needs at least eight bytes, and any bytes past index 7 are ignored. Every expression
        /// masks its bits before assigning, so no setter throws. Example: bytes 0x34, 0x12, 0x21
        /// give IdentityNumber 52 + 4608 + 65536 × 1 = 70196. The top three bits of 0x21 give 1 as
        /// the low part of ManufacturerCode, and byte 3 supplies its upper eight bits.
        /// </summary>
        public static EcuName FromArray(byte[] value) => new EcuName()
        {
            IdentityNumber = value[0] + 256 * value[1] + 65536 * (value[2] & 0x1F),
            ManufacturerCode = ((value[2] >> 5) & 0x7) + 8 * value[3],
            EcuInstance = value[4] & 0x7,
            FunctionInstance = (value[4] >> 3) & 0x1F,
            Function = value[5],
            VehicleSystem = (value[6] >> 1) & 0x7F,
            ArbitraryAddressCapable = (value[7] & 0x80) > 0,
            IndustryGroup = (IndustryGroup)((value[7] >> 4) & 0x7),
            VehicleSystemInstance = (value[7] & 0xF),
        };

        public byte[] ToArray()
        {
            // The masks are 255, 127, 31, 15 and 7, the all-ones values for 8, 7, 5, 4 and 3 bits.
            var mask = _MaxValueFromBits(8);
            var mask1 = _MaxValueFromBits(7);
            var mask2 = _MaxValueFromBits(5);
            var mask3 = _MaxValueFromBits(4);
            var mask4 = _MaxValueFromBits(3);
            var result = new byte[8];
            result[0] = (byte)(IdentityNumber & mask);
            result[1] = (byte)((IdentityNumber >> 8) & mask);
            // Shift binds tighter than &, so this puts IdentityNumber bits 16 to 20 into the low
            // five bits. ManufacturerCode's low three bits go into the top three.
            result[2] = (byte)((IdentityNumber >> 16 & mask2) | ((ManufacturerCode & mask4) << 5));
            result[3] = (byte)((ManufacturerCode >> 3) & mask);
            result[4] = (byte)((EcuInstance & mask4) | ((FunctionInstance & mask2) << 3));
            result[5] = (byte)Function;
            // VehicleSystem occupies bits 1 to 7, and bit 0 is written as zero.
            result[6] = (byte)((VehicleSystem & mask1) << 1);
            // IndustryGroup has no range check, so only the low three bits of its numeric value
            // reach bits 4 to 6.
            result[7] = (byte)((VehicleSystemInstance & mask3) | (((int)IndustryGroup & mask4) << 4) | (ArbitraryAddressCapable ? 0x80 : 0x0));
            return result;
        }
        private static bool _IsValidForMaxValueInBits(int value, int bits) => (value < 0 || value > _MaxValueFromBits(bits));

        /// <summary>
        /// Computed through Math.Pow in double and cast back to int. For 21 bits this gives
        /// 2097151, the largest accepted IdentityNumber.
        /// </summary>
        private static int _MaxValueFromBits(int bits) => (int)Math.Pow(2, bits) - 1;
    }
}
