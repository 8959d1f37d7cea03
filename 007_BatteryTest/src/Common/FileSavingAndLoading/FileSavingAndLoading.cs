/*
 * Reads and writes a battery test's settings and captured signals as a binary stream. WriteArgs
 * produces one layout for both Save, which lets signals compress, and GetBatteryDataToUpload,
 * which returns uncompressed bytes from memory. Load checks the header and the version pair, then
 * LoadArgs reads the fields in the order WriteArgs writes them, using defaults for fields that
 * older argument versions lack. Any change to the field order has to be made in WriteArgs and
 * LoadArgs together.
 */
using System;
using System.IO;
using System.Text;
using BatteryTest.Analyser;
using BatteryTest.Batteries;
using BatteryTest.Properties;
using MelnoZa.Common.Interfaces;
using Velbebex;
using Velbebex.Common;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BatteryTest
{
    public static class FileSavingAndLoading
    {
        private const string FileHeader = "Battery Test";

        private const int ReservedFlagCount = 8;

        public static BatteryTestArgs Load(BinaryReader reader)
        {
            var text = reader.ReadString();
            // A first string that starts with the header opens a leading block; when it matches
            // exactly, two ints and a counted list of string pairs are skipped, and the real
            // header is read next.
            if (text.StartsWith(FileHeader))
            {
                if (text == FileHeader)
                {
                    reader.ReadInt32();
                    reader.ReadInt32();
                    var voltageCbsCount = reader.ReadInt32();
                    for (var i = 0; i < voltageCbsCount; i++)
                    {
                        reader.ReadString();
                        reader.ReadString();
                    }
                }
                
                text = reader.ReadString();
            }
            // If the first string did not start with the header, text still holds it and this
            // always throws; otherwise it checks the second string.
            if (text != FileHeader)
            {
                throw new Exception(string.Format(MelnoZa.Common.Properties.Resources.CouldNotLoadFromStream, FileHeader));
            }
            var fileVersion = reader.ReadInt32();
            var argsVersion = reader.ReadInt32();
            // Only file version 1 is accepted; the args version goes to LoadArgs, which accepts up
            // to 6.
            if (fileVersion != 1)
            {
                throw new Exception(string.Format(Resources.ResourceText076(), fileVersion, argsVersion));
            }
            return LoadArgs(reader, argsVersion);
        }

        public static void Save(BinaryWriter bw, BatteryTestArgs batteryTestArgs)
        {
            WriteArgs(bw, batteryTestArgs, compress: true);
        }

        public static byte[] GetBatteryDataToUpload(BatteryTestArgs analyzerArgs)
        {
            using MemoryStream memoryStream = new MemoryStream();
            // leaveOpen keeps memoryStream usable after the writer is disposed, and disposing the
            // writer first flushes its buffer before ToArray copies the bytes.
            using (var bw = new BinaryWriter(memoryStream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true), leaveOpen: true))
            {
                WriteArgs(bw, analyzerArgs, compress: false);
            }

            return memoryStream.ToArray();
        }

        private static BatteryTestArgs LoadArgs(BinaryReader reader, int version)
        {
            var extraVoltageIndex = 0;
            if (version > 6)
            {
                throw new Exception(string.Format(Resources.ResourceText076(), "VoltageBroken", version));
            }
            // The system voltage is stored as a double holding the enum's integer value.
            var batteryTestArgs = new BatteryTestArgs
            {
                BatterySystemVoltage = (SystemVoltage)(int)reader.ReadDouble()
            };
            if (version >= 2)
            {
                // Skips the placeholder int that WriteArgs writes as 0 before the CCA.
                reader.ReadInt32();
                batteryTestArgs.ReferenceCCA = reader.ReadInt32();
                // WriteArgs always stores the temperature in Celsius, so the unit flag is cleared
                // to match.
                batteryTestArgs.CurrentTemperatureIsInDegreesFahrenheit = false;
                batteryTestArgs.CurrentTemperature = reader.ReadDouble();
            }
            else
            {
                // Versions before 2 carry no CCA or temperature, so the fixed values 300 and 80.0
                // are used and the unit flag is left as constructed.
                batteryTestArgs.ReferenceCCA = 300;
                batteryTestArgs.CurrentTemperature = 80.0;
            }
            if (version >= 3)
            {
                var ratingUnitNumber = reader.ReadInt32();
                // Every unit whose LegacyNumber matches is assigned, so the last match wins; with
                // no match the property keeps what the new args object holds.
                foreach (var batteryRatingUnit in BatteryFixtures.GetRatingUnits())
                {
                    if (batteryRatingUnit.LegacyNumber == ratingUnitNumber)
                    {
                        batteryTestArgs.BatteryRatingUnit = batteryRatingUnit;
                    }
                }
            }
            else
            {
                batteryTestArgs.BatteryRatingUnit = BatteryFixtures.GetRatingUnits()[0];
            }
            if (version >= 6)
            {
                batteryTestArgs.BatteryType = (reader.ReadBoolean() ? BatteryFixtures.PrimaryBattery : BatteryFixtures.SecondaryBattery);
                // Reads and drops the eight flags that WriteArgs writes as false after the battery
                // type.
                for (var i = 0; i < ReservedFlagCount; i++)
                {
                    reader.ReadBoolean();
                }
            }
            else
            {
                batteryTestArgs.BatteryType = BatteryFixtures.PrimaryBattery;
            }
            batteryTestArgs.CaptureTime = DateTime.FromBinary(reader.ReadInt64());
            batteryTestArgs.BatteryVoltage = SignalF.Convert(Signal.LoadOne(reader));
            // A signal with no data is kept as null, the reverse of WriteArgs writing a null
            // signal as an empty SignalF.
            if (batteryTestArgs.BatteryVoltage.Data == null || batteryTestArgs.BatteryVoltage.Data.Length == 0)
            {
                batteryTestArgs.BatteryVoltage = null;
            }
            batteryTestArgs.BatteryCurrent = SignalF.Convert(Signal.LoadOne(reader));
            if (batteryTestArgs.BatteryCurrent.Data == null || batteryTestArgs.BatteryCurrent.Data.Length == 0)
            {
                batteryTestArgs.BatteryCurrent = null;
            }
            batteryTestArgs.ExtraVoltage = Array.Empty<Signal>();
            // The extra voltage block is read only while bytes remain, so a stream ending after
            // the current signal loads with an empty array.
            if (version >= 1 && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var extraVoltageCount = reader.ReadInt32();
                // The count may be neither negative nor larger than the bytes left, which bounds
                // the array allocation; a count of 3 with 2 bytes left throws.
                if (extraVoltageCount < 0 || extraVoltageCount > reader.BaseStream.Length - reader.BaseStream.Position)
                {
                    throw new Exception(string.Format(Resources.ResourceText076(), "ExtraVoltage", version));
                }
                batteryTestArgs.ExtendedDrop = extraVoltageCount > 0;
                batteryTestArgs.ExtraVoltage = new Signal[extraVoltageCount];
                while (extraVoltageIndex < batteryTestArgs.ExtraVoltage.Length)
                {
                    try
                    {
                        batteryTestArgs.ExtraVoltage[extraVoltageIndex] = Signal.LoadOne(reader);
                        // Before version 6, an empty signal may be followed by a flag and a byte
                        // length of data that is skipped.
                        if (version < 6 && batteryTestArgs.ExtraVoltage[extraVoltageIndex].Data.Length == 0 && reader.ReadBoolean())
                        {
                            var skippedLength = reader.ReadInt32();
                            reader.BaseStream.Position += skippedLength;
                        }
                        if (batteryTestArgs.ExtraVoltage[extraVoltageIndex].Data == null || batteryTestArgs.ExtraVoltage[extraVoltageIndex].Data.Length == 0)
                        {
                            batteryTestArgs.ExtraVoltage[extraVoltageIndex] = null;
                        }
                    }
                    catch (Exception)
                    {
                        // A failure on one entry is logged and the loop moves to the next index;
                        // the slot keeps what was assigned before the failure, null if loading
                        // itself failed.
                        Tracer.WriteInfo(Velbebex.Properties.Resources.WriteInfo, "", file: true, false);
                    }
                    extraVoltageIndex++;
                }
            }
            return batteryTestArgs;
        }

        private static void WriteArgs(BinaryWriter writer, BatteryTestArgs args, bool compress)
        {
            var reservedFlag = false;
            writer.Write(FileHeader);   // the leading block Load skips: header, two numbers, no voltage names
            writer.Write(1);
            writer.Write(6);
            writer.Write(0);
            // The header, file version 1 and args version 6 that Load checks, so saved files
            // always take the newest branches of LoadArgs.
            writer.Write(FileHeader);
            writer.Write(1);
            writer.Write(6);
            writer.Write(System.Convert.ToDouble((int)args.BatterySystemVoltage));
            writer.Write(0);
            writer.Write(args.ReferenceCCA);
            writer.Write(args.CurrentTemperatureInDegreesCelsius);
            writer.Write(args.BatteryRatingUnit.LegacyNumber);
            // Only the primary battery is stored as true; any other type loads back as the
            // secondary battery.
            var isPrimaryBattery = BatteryFixtures.PrimaryBattery.Equals(args.BatteryType);
            writer.Write(isPrimaryBattery);
            for (var i = 0; i < ReservedFlagCount; i++)
            {
                writer.Write(reservedFlag);
            }
            writer.Write(args.CaptureTime.ToBinary());
            // Signals implementing ICompressibleSave use compress to decide how to write their
            // data; others go through Save, and a null signal is written as an empty SignalF.
            if (args.BatteryVoltage is ICompressibleSave compressibleSave)
            {
                compressibleSave.SaveData(writer, compress);
            }
            else
            {
                (args.BatteryVoltage ?? new SignalF(0)).Save(writer);
            }
            if (args.BatteryCurrent is ICompressibleSave compressibleSave2)
            {
                compressibleSave2.SaveData(writer, compress);
            }
            else
            {
                (args.BatteryCurrent ?? new SignalF(0)).Save(writer);
            }
            if (args.ExtendedDrop)
            {
                writer.Write(args.ExtraVoltage.Length);
                for (var i = 0; i < args.ExtraVoltage.Length; i++)
                {
                    var signal = args.ExtraVoltage[i] ?? new SignalF(0);
                    if (signal is ICompressibleSave compressibleSave3)
                    {
                        compressibleSave3.SaveData(writer, compress);
                    }
                    else
                    {
                        signal.Save(writer);
                    }
                }
            }
            else
            {
                writer.Write(0);
            }
        }
    }
}
