using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using QuavoRix;
using Velbebex.Devices;
using Xunit;

namespace StarterTest.Tests
{
    // Job ST2: the plug-in's part of a data file (what the host hands to SaveToBinaryWriter and
    // LoadFromBinaryReader) loads back the same capture, event log and result.
    public class StarterTestFileTests
    {
        /// <summary>
        /// Registers ILevels once for the class, before any StarterTestForm is built.
        /// </summary>
        static StarterTestFileTests() => Velbebex.SimpleIoC.RegisterSingleton<Velbebex.Interfaces.Performance.ILevels, Velbebex.Performance.IPP.Levels.LevelsIPP>();

        private static StarterTestForm NewPlugIn()
        {
            // The converter property is backed by a local that starts null.
            IConverter none = null;
            return new StarterTestForm(new StarterTestPlugInDescriptor(), new Property<IConverter>(() => none, c => none = c));
        }

        // The plug-in data as StarterTestSerializer writes it: its name, 1.0, time, event log, two signals
        private static byte[] Written(bool metaHeader)
        {
            var start = StarterTestAnalyserTests.Start(60, 0.4f, 120f);
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (metaHeader)
                {
                    writer.Write("HellCatBinaryFile3");
                    writer.Write(2);
                    writer.Write(1);
                    writer.Write(1);
                    writer.Write("Make");
                    writer.Write("Testmake");
                }

                writer.Write("Zalnodex AT Starter Test 2.1");
                writer.Write(1);
                writer.Write(0);
                writer.Write(new DateTime(2024, 5, 6, 7, 8, 9).ToBinary());
                // Event log count, followed by that many strings.
                writer.Write(1);
                writer.Write("Result: earlier");
                start.BatteryVoltage.Save(writer);
                start.BatteryCurrent.Save(writer);
            }

            return stream.ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASavedTestLoadsBackTheSame(bool metaHeader)
        {
            byte[] file = Written(metaHeader);
            using var plugIn = NewPlugIn();
            using (var reader = new BinaryReader(new MemoryStream(file)))
            {
                plugIn.LoadFromBinaryReader(reader, new Version(1, 0), null, "test.pddata", default);
            }

            var result = (Label)plugIn.Controls.Find("labelResult", true).Single();
            Assert.True(plugIn.HasCapturedData);
            Assert.StartsWith("Passed: pulse 0.300 s", result.Text);

            using var saved = new MemoryStream();
            using (var writer = new BinaryWriter(saved, Encoding.UTF8, true))
            {
                plugIn.SaveToBinaryWriter(writer, new Dictionary<string, byte[]>());
            }

            // The bytes written back must equal the header-less bytes exactly, so any change to
            // field order or encoding fails here.
            Assert.Equal(Written(false), saved.ToArray());
        }

        [Fact]
        public void OtherFilesAreRefused()
        {
            byte[] file = Written(false);
            // Byte 0 is the one-byte length prefix (28 < 128), so byte 1 is the name's first
            // character.
            file[1] = (byte)'X';  // "Xalnodex AT Starter Test 2.1"
            using var plugIn = NewPlugIn();
            Assert.Throws<StreamDecodingException>(() => plugIn.LoadFromBinaryReader(new BinaryReader(new MemoryStream(file)), new Version(1, 0), null, "", default));

            file = Written(false);
            // Offset 33 = 1 length byte + 28 name bytes + 4 bytes of the major int, which is the
            // low byte of the little-endian minor int.
            file[1 + 28 + 4] = 1;  // version 1.1, after the name and the major version
            var refused = Assert.Throws<MelnoZa.Common.Loading.FileVersionNotSupportedException>(() => plugIn.LoadFromBinaryReader(new BinaryReader(new MemoryStream(file)), new Version(1, 0), null, "", default));
            Assert.Contains("1.1", refused.Message);
        }
    }
}
