/*
 * Reads and writes the binary compression-test format. Load skips an optional prefix block, checks
 * the header string and requires header version 1, then hands the second header integer to
 * LoadArguments, which branches on it to read older and newer layouts. Save writes only the newest
 * layout, with the header string first and no prefix block. When an engine list is supplied and
 * the file's selection number matches an engine, that engine's figures replace the values read
 * from the file.
 */
namespace CylinderCompression
{
    using CylinderCompression.Analyser;
    using Velbebex.Automotive;
    using BrivaVik.Signals;

    using System;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Loads and saves compression test files
    /// </summary>
    public static class FileLoader
    {
        /// <summary>
        /// Identifies a test file; Save writes it first, and Load rejects any file whose header,
        /// read after the optional prefix block, differs.
        /// </summary>
        private const String CompressionTest = "CYLINDER COMPRESSION TEST";

        public static CompressionTestArguments Load(
            BinaryReader br,
            IEnumerable<PreDefinedEngine> engines,
            bool pressureSensorCylinderSelectable)
        {
            int argumentsVersion = 0, oldCount = 0, fileVersion = 0;
            CompressionTestArguments args = null;
            // Save never writes a prefix, so a file from Save starts with this header, which
            // begins with "C" and bypasses the block below.
            var id = br.ReadString();
            // An id starting with "T" is taken as a prefix. When it equals the looked-up marker, a
            // block of two integers, a count and that many string pairs is skipped. Either way,
            // the next string is read as the header.
            if (id.StartsWith("T"))
            {
                if (id == ResourceStrings.Lookup(19261))
                {
                    br.ReadInt32();
                    br.ReadInt32();
                    // With a count of 3, six strings are read and discarded.
                    oldCount = br.ReadInt32();
                    for (int i = 0; i < oldCount; ++i)
                    {
                        br.ReadString();
                        br.ReadString();
                    }
                }

                id = br.ReadString();
            }
            // The message is built from the looked-up format, with two resource texts around the
            // expected header.
            if (id != CompressionTest)
            {
                throw new Exception(
                    String.Format(
                        ResourceStrings.Lookup(19201),
                        CylinderCompression.Properties.Resources.GetResourceText80(),
                        CompressionTest,
                        CylinderCompression.Properties.Resources.GetResourceText88()));
            }

            // The first integer describes the header block and must be 1; the second is the
            // arguments version that decides what LoadArguments reads.
            fileVersion = br.ReadInt32();
            argumentsVersion = br.ReadInt32();
            if (fileVersion != 1)
            {
                throw new Exception(
                    String.Format(
                        ResourceStrings.Lookup(19221),
                        CylinderCompression.Properties.Resources.GetResourceText87(),
                        fileVersion,
                        argumentsVersion,
                        CylinderCompression.Properties.Resources.GetResourceText89()));
            }

            // The arguments version arrives in LoadArguments under its parameter name fileVersion.
            args = LoadArguments(br, argumentsVersion, engines, pressureSensorCylinderSelectable);
            return args;
        }

        /// <summary>
        /// Writes the layout LoadArguments reads at the newest version; this method does not close
        /// the writer.
        /// </summary>
        public static void Save(BinaryWriter bw, CompressionTestArguments arguments)
        {
            SaveArguments(bw, arguments);
        }

        /// <summary>
        /// Reads fields in the order SaveArguments writes them and skips the values it ignores.
        /// Version checks add or drop fields, so any change in order must be mirrored in
        /// SaveArguments.
        /// </summary>
        private static CompressionTestArguments LoadArguments(
            BinaryReader br,
            int fileVersion,
            IEnumerable<PreDefinedEngine> engines,
            bool pressureSensorCylinderSelectable)
        {
            var args = new CompressionTestArguments();
            // The leading double and the integer after the cylinder count are read only to advance
            // the stream; Save writes them as 1.0 and 0.
            br.ReadDouble();
            args.CylinderCount = br.ReadInt32();
            br.ReadInt32();
            // Versions below 2 carry an extra flag here. The flag after it is read for every
            // version, and Save writes it as true.
            if (fileVersion < 2)
            {
                br.ReadBoolean();
            }

            br.ReadBoolean();
            // From version 3 on, the pressure-sensor settings are stored. Version 3 itself lacks
            // the firing order and sensor cylinder, so a default order for the cylinder count is
            // built.
            if (fileVersion >= 3)
            {
                args.UsePressureSensor = br.ReadBoolean();
                args.CompensateForSensor = br.ReadBoolean();
                args.CylinderDisplacement = br.ReadDouble();
                args.CompressionRatio = br.ReadDouble();
                args.SensorVolume = br.ReadDouble();
                if (fileVersion < 4)
                {
                    args.FiringOrder = new FiringOrder(args.CylinderCount);
                    args.SensorCylinder = 0;   // Initialise to zero to mean none selected
                }
                else
                {
                    args.FiringOrder = FiringOrder.Load(br);
                    args.SensorCylinder = br.ReadInt32();
                    // A file naming a sensor cylinder (any value above 0) is refused when the
                    // caller does not allow selecting one; 0 passes.
                    if (!pressureSensorCylinderSelectable && args.SensorCylinder > 0)
                    {
                        throw new Exception(String.Format(
                              CylinderCompression.Properties.Resources.GetResourceText49(),
                              Application.ProductName));
                    }
                }
            }
            else
            {
                args.UsePressureSensor = false;
                // Set up defaults (may be overridden by select engine)
                args.SensorVolume = 0.005;
                args.CylinderDisplacement = 999;
                args.FiringOrder = new FiringOrder(args.CylinderCount);
                args.CompressionRatio = 9.5;
                args.CompensateForSensor = false;
                args.SensorCylinder = 0;
            }

            if (args.FiringOrder.ToArray().Length != args.CylinderCount)
            {
                args.CylinderCount = args.CylinderCount;
            }

            // Versions below 2 carry a string here that is skipped.
            if (fileVersion < 2)
            {
                br.ReadString();
            }

            // Version 0 files have no capture time, so TimeOfCapture keeps whatever the new
            // arguments object starts with.
            if (fileVersion >= 1)
            {
                br.ReadBoolean();
                args.TimeOfCapture = DateTime.FromBinary(br.ReadInt64());
            }

            // Save writes new SignalS(0) in place of a missing channel; here, any stored signal
            // with null or zero-length data becomes null.
            args.ChannelA = (SignalS)Signal.LoadOne(br);
            if (args.ChannelA.Data == null || args.ChannelA.Data.Length == 0)
            {
                args.ChannelA = null;
            }

            // Channel B is stored only from version 2 on; earlier files yield null.
            if (fileVersion >= 2)
            {
                args.ChannelB = (SignalS)Signal.LoadOne(br);
                if (args.ChannelB.Data == null || args.ChannelB.Data.Length == 0)
                {
                    args.ChannelB = null;
                }
            }
            else
            {
                args.ChannelB = null;
            }

            // Files older than the EmbeddedData value that Save writes as the arguments version
            // stop here, before the OEM selection number.
            if (fileVersion < EmbeddedData.GetInt32(4))
            {
                return args;
            }

            // The number is kept even when no engine list or matching engine is found, but IsOem
            // is set only on a match.
            args.OemSelectionNumber = br.ReadInt32();
            if (engines == null)
            {
                return args;
            }

            // If several engines share the number, the first match is used.
            var engine = engines.FirstOrDefault(e => e.Number == args.OemSelectionNumber);
            if (engine == null)
            {
                return args;
            }

            // A matching engine's values override those read from the file, including cylinder
            // count and firing order, and supply its fudge factor.
            args.IsOem = true;
            args.CylinderCount = engine.CylinderCount;
            args.FiringOrder = engine.FireOrder;
            args.CompressionRatio = engine.CompressionRatio;
            args.CylinderDisplacement = engine.Displacement;
            args.SensorVolume = engine.SensorVolume;
            args.FudgeFactor = engine.FudgeFactor;
            return args;
        }

        /// <summary>
        /// The write order is the read order of LoadArguments at the newest version, so a file from
        /// here goes through every version branch that reads a field.
        /// </summary>
        private static void SaveArguments(BinaryWriter bw, CompressionTestArguments arguments)
        {
            bw.Write(CompressionTest);
            // Header version, which Load requires to be 1.
            bw.Write(1);
            // Arguments version; writing this value makes Load go on to read the OEM number at the
            // end.
            bw.Write(EmbeddedData.GetInt32(4));
            bw.Write(1.0);
            bw.Write(arguments.CylinderCount);
            bw.Write(0);
            bw.Write(true);
            bw.Write(arguments.UsePressureSensor);
            bw.Write(arguments.CompensateForSensor);
            bw.Write(arguments.CylinderDisplacement);
            bw.Write(arguments.CompressionRatio);
            bw.Write(arguments.SensorVolume);
            arguments.FiringOrder.Save(bw);
            bw.Write(arguments.SensorCylinder);
            // Flag that Load reads and discards before the capture time.
            bw.Write(true);
            bw.Write(arguments.TimeOfCapture.ToBinary());

            if (arguments.ChannelA != null)
            {
                arguments.ChannelA.Save(bw);
            }
            else
            {
                new SignalS(0).Save(bw);
            }

            if (arguments.ChannelB != null)
            {
                arguments.ChannelB.Save(bw);
            }
            else
            {
                new SignalS(0).Save(bw);
            }

            // 0 is written for non-OEM tests. On load, 0 matches an engine only if one has number
            // 0.
            bw.Write(arguments.IsOem ? arguments.OemSelectionNumber : 0);
        }
    }
}
