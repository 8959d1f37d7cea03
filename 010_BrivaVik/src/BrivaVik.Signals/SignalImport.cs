/*
 * Reads signals from a binary file laid out as a sequence of header-plus-matrix records, and turns
 * them into Signal objects. FromMatlab4 opens the file and hands the reader to Matlab4, which
 * loops over records until the stream ends. Data records become new signals, and ReadRowCount
 * checks each element count against the bytes left in the stream. Offset and scale records then
 * patch signals already in the list, so they must come after the signal they name.
 * StripDelimiters, Trim2 and BadChar form a separate string helper that removes surrounding
 * characters.
 */
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.Numerics;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
    public static class SignalImport
    {
        // Remove superfluous material.
        private static string StripDelimiters(string s)
        {
            string s2 = (string)s.Clone();
            bool b = true;

            while (b)
            {
                b = false;
                // Trimming happens before every pair test, so characters that BadChar matches can
                // sit between nested pairs without stopping the loop.
                s2 = Trim2(s2);

                if (s2.Length == 0)
                {
                    // Without this break, indexing the first and last character below would throw
                    // on an empty string.
                    break;
                }

                if (s2[0] == Constants.um(33) && s2[s2.Length - 1] == Constants.um(36))
                {
                    s2 = s2.Substring(1, s2.Length - 2);
                    b = true;
                    continue;
                }

                if (s2[0] == Constants.um(17) && s2[s2.Length - 1] == Constants.um(18))
                {
                    s2 = s2.Substring(1, s2.Length - 2);
                    b = true;
                    continue;
                }

                // Setting b is enough to repeat the loop here, because this is the last test in
                // the body.
                if (s2[0] == Constants.um(97) && s2[s2.Length - 1] == Constants.um(48))
                {
                    s2 = s2.Substring(1, s2.Length - 2);
                    b = true;
                }
            }

            return s2;
        }


        /// <summary>
        /// Removes the leading and trailing characters that BadChar matches, and leaves inner ones
        /// in place. Null input throws, and an empty or all-matching string gives "".
        /// </summary>
        private static string Trim2(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(StringResources.GetString(2722));
            }
            if (str == "")
            {
                return "";
            }
            string s = (string)str.Clone();

            // Search forward.
            int index = 0;

            while (index < s.Length)
            {
                if (!BadChar(s[index]))
                {
                    break;
                }

                ++index;
            }

            // Every character matched, so the backward scan would find nothing; return early.
            if (index >= s.Length)
            {
                return "";
            }

            s = s.Substring(index);

            // Search backwards.
            index = s.Length - 1;

            while (index >= 0)
            {
                if (!BadChar(s[index]))
                {
                    break;
                }

                --index;
            }

            if (index < 0)
            {
                return "";
            }

            s = s.Substring(0, index + 1);
            return s;
        }


        /// <summary>
        /// Only the two characters tested here count as removable; every other character returns
        /// false.
        /// </summary>
        private static bool BadChar(char a)
        {
            if (a == Constants.um(13))
            {
                return true;
            }

            if (a == Constants.um(51))
            {
                return true;
            }

            return false;
        }
        // Import a Matlab 4-format matrix file.
        public static Signal[] FromMatlab4(string filename)
        {
            // ASCII encoding makes each name character one byte, which the name-length check in
            // Matlab4 relies on. The using block disposes the reader, and with it the file stream,
            // even when Matlab4 throws.
            using (var br = new BinaryReader(File.OpenRead(filename), Encoding.ASCII))
            {
                return Matlab4(br);
            }
        }
        /// <summary>
        /// Each record is a header, then a name, then data, and the kind of record is chosen by the
        /// name's length and characters. Any record that fits no pattern ends the import with an
        /// exception instead of being skipped.
        /// </summary>
        private static Signal[] Matlab4(BinaryReader br)
        {
            SampleType p;
            long fileLength = br.BaseStream.Length;
            var signalList = new List<Signal>();

            while (br.BaseStream.Position < fileLength)
            {
                Mat4Header header = new Mat4Header(br);

                if (header.GetM() != MachineFormat.Numeric)
                {
                    throw new BrivaVikFileErrorException(StringResources.GetString(2718) + header.GetM().ToString());
                }

                int nameLength = header.GetNamelen();

                // The name length is checked against the bytes left, so a corrupt header fails
                // here and not with a huge allocation.
                if (nameLength < 1 || nameLength > br.BaseStream.Length - br.BaseStream.Position)
                {
                    throw new EndOfStreamException();
                }

                // The last character read is dropped, so the name is one shorter than the header
                // length. For example, a length of 3 gives a 2-character name.
                string name = new string(br.ReadChars(nameLength), 0, nameLength - 1);
                Signal s;

                if (name.Length == 2 && name[1] == Constants.um(47))
                {
                    p = header.GetP();

                    switch (p)
                    {
                        case SampleType.Unsigned8:
                            // Each case sizes a typed signal from the header's row count, then
                            // fills it with one binary read per element.
                            var su = new SignalB(ReadRowCount(br, header, sizeof(byte)));

                            for (int i = 0; i < su.Data.Length; ++i)
                            {
                                su.Data[i] = br.ReadByte();
                            }

                            s = su;
                            break;

                        case SampleType.Unsigned16:
                            var sh = new SignalUS(ReadRowCount(br, header, sizeof(ushort)));

                            for (int i = 0; i < sh.Data.Length; ++i)
                            {
                                sh.Data[i] = br.ReadUInt16();
                            }

                            s = sh;
                            break;

                        case SampleType.Signed16:
                            var sss = new SignalS(ReadRowCount(br, header, sizeof(short)));

                            for (int i = 0; i < sss.Data.Length; ++i)
                            {
                                sss.Data[i] = br.ReadInt16();
                            }

                            s = sss;
                            break;

                        case SampleType.Signed32:
                            var ssi = new SignalI(ReadRowCount(br, header, sizeof(int)));

                            for (int i = 0; i < ssi.Data.Length; ++i)
                            {
                                ssi.Data[i] = br.ReadInt32();
                            }

                            s = ssi;
                            break;

                        case SampleType.Single:
                            var ssf = new SignalF(ReadRowCount(br, header, sizeof(float)));

                            for (int i = 0; i < ssf.Data.Length; ++i)
                            {
                                ssf.Data[i] = br.ReadSingle();
                            }

                            s = ssf;
                            break;

                        case SampleType.Double:
                            var ssd = new SignalD(ReadRowCount(br, header, sizeof(double)));

                            for (int i = 0; i < ssd.Data.Length; ++i)
                            {
                                ssd.Data[i] = br.ReadDouble();
                            }

                            s = ssd;
                            break;

                        default:
                            throw new BrivaVikFileErrorException(StringResources.GetString(2808) + header.GetP().ToString());

                    }

                    // The label is a resource prefix plus the first character of the name. OffsetX
                    // and ScaleX get default values that later offset or scale records may
                    // replace.
                    s.Text = StringResources.GetString(2772) + name[0];
                    s.OffsetX = Constants.up(3);
                    s.ScaleX = Constants.up(3);
                    signalList.Add(s);
                    continue;
                }

                if (name.Length == 2 && name[1] == Constants.um(34))
                {
                    throw new BrivaVikFileErrorException(StringResources.GetString(2765));
                }

                if (name.Length == Constants.um(31) && name.EndsWith(StringResources.GetString(2598)))
                {
                    // The first character of the name, minus a base character, picks which signal
                    // to update. A name starting one past the base selects signalList[1].
                    int offsetIndex = name[0] - Constants.um(98);

                    // The value must be a single Double, and the index must point at a signal
                    // already read; otherwise the import throws.
                    if (header.GetP() == SampleType.Double && header.GetRows() == 1
                        && offsetIndex >= 0 && offsetIndex < signalList.Count)
                    {
                        signalList[offsetIndex].OffsetX =
                            br.ReadDouble();

                        continue;
                    }
                    else
                    {
                        throw new BrivaVikFileErrorException(StringResources.GetString(2592) + name[0] + StringResources.GetString(2560));
                    }
                }

                if (name.Length == Constants.um(51) && name.EndsWith(StringResources.GetString(2677)))
                {
                    // Mirrors the offset case, but writes ScaleX.
                    int scaleIndex = name[0] - Constants.um(98);

                    if (header.GetP() == SampleType.Double && header.GetRows() == 1
                        && scaleIndex >= 0 && scaleIndex < signalList.Count)
                    {
                        signalList[scaleIndex].ScaleX =
                            br.ReadDouble();

                        continue;
                    }
                    else
                    {
                        throw new BrivaVikFileErrorException(StringResources.GetString(2666) + name[0] + StringResources.GetString(2560));
                    }
                }

                throw new BrivaVikFileErrorException(StringResources.GetString(2637) + name);
            }

            return signalList.ToArray();
        }

        /// <summary>
        /// Returns the header's row count as the element count, after checking that that many
        /// elements fit in the remaining bytes. For example, with 100 bytes left and elementSize 8,
        /// 100 / 8 = 12, so 12 rows pass and 13 throw. A negative count also throws.
        /// </summary>
        private static int ReadRowCount(BinaryReader br, Mat4Header header, int elementSize)
        {
            int rows = (int)header.GetRows();
            long remaining = br.BaseStream.Length - br.BaseStream.Position;

            if (rows < 0 || rows > remaining / elementSize)
            {
                throw new EndOfStreamException();
            }

            return rows;
        }
    }
}
