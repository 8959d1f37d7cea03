/*
 * Exercises QuavoRix helpers through xUnit facts: a resource-backed enum converter, XmlWriter and
 * XmlNode read and write extensions, the temporary-files folder, the ZxRandom generator, bit-range
 * readers over byte arrays, and stream and string extensions. Most facts stand alone. The two
 * temporary-file facts both work on TemporaryFileManager's static folder: one inside this domain,
 * the other in a second AppDomain whose folder lock is probed through non-public methods reached
 * by reflection.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Xml;
using QuavoRix.Globalization;
using QuavoRix.Streams;
using Xunit;

namespace QuavoRix.Tests;

public class ToolsTests
{
    /// <summary>
    /// Gear has no TypeConverter attribute, so asking for its localization converter is expected to
    /// fail; LocalizedGear repeats the same members with GearConverter attached.
    /// </summary>
    public enum Gear
    {
        [ResourceName("Gear_Low")] Low,
        [ResourceName("Gear_High")] High,
        Neutral,
    }

    [TypeConverter(typeof(GearConverter))]
    public enum LocalizedGear
    {
        [ResourceName("Gear_Low")] Low,
        [ResourceName("Gear_High")] High,
        /// <summary>
        /// Neutral carries no ResourceName, which the converter test uses to reach its exception.
        /// </summary>
        Neutral,
    }

    /// <summary>
    /// Binds the base converter to the TestStrings resources of this test assembly; the Type
    /// argument is handed on as the enum to convert.
    /// </summary>
    public sealed class GearConverter : EnumLocalizationTypeConverter
    {
        public GearConverter(Type type)
            : base(new ResourceManager("QuavoRix.Tests.TestStrings", typeof(ToolsTests).Assembly), type)
        {
        }
    }

    [Fact]
    public void EnumLocalization_ConvertsBothWays_AndNamesAMissingAttribute()
    {
        // The helper finds GearConverter through LocalizedGear's TypeConverter attribute; parsing
        // accepts "low GEAR" for Low.
        var converter = GlobalizationHelper.GetEnumLocalizationConverter(typeof(LocalizedGear));

        Assert.Equal("High gear", converter.ConvertTo(null, CultureInfo.InvariantCulture, LocalizedGear.High, typeof(string)));
        Assert.Equal(LocalizedGear.Low, converter.ConvertFrom(null, CultureInfo.InvariantCulture, "low GEAR"));
        // Neutral lacks a ResourceName, so ConvertTo throws instead of falling back to the member
        // name; Gear lacks the TypeConverter attribute, so even getting a converter throws.
        Assert.Throws<MissingResourceNameAttributeException>(() => converter.ConvertTo(null, CultureInfo.InvariantCulture, LocalizedGear.Neutral, typeof(string)));
        Assert.Throws<MissingTypeConverterException>(() => GlobalizationHelper.GetEnumLocalizationConverter(typeof(Gear)));
    }

    [Fact]
    public void XmlValues_WrittenAreReadBack_WithDefaultsForWhatIsMissing()
    {
        var text = new StringBuilder();
        // The using block has to end before the text is loaded, so the writer has flushed its
        // output into the StringBuilder.
        using (var writer = XmlWriter.Create(text))
        {
            writer.WriteStartElement("Settings");
            writer.WriteAttribute("Version", 3);
            writer.WriteElement("Rate", 2.5);
            writer.WriteElementFromEnum("Gear", Gear.High);
            writer.WriteEndElement();
        }

        var document = new XmlDocument();
        document.LoadXml(text.ToString());
        XmlNode root = document.DocumentElement;

        Assert.Equal(3, root.ReadAttribute("Version", 0));
        Assert.Equal(2.5, root.ReadElement("Rate", 0.0));
        Assert.Equal(Gear.High, root.ReadElementAsEnum("Gear", Gear.Low));
        // A missing element gives back the default passed in, here 7.
        Assert.Equal(7, root.ReadElement("Missing", 7));
        Assert.True(root.HasChildElements());
        // Unlike the Read calls, the serializer-based read takes no default and throws
        // XmlException when the element is absent.
        Assert.Throws<XmlException>(() => root.ReadWithXmlSerializer<int[]>("Nothing"));
    }

    [Fact]
    public void XmlBooleanStoredAsZero_ReadsAsFalse_AndLeavesTheDocumentAlone()
    {
        var document = new XmlDocument();
        document.LoadXml("<Settings><Enabled>0</Enabled></Settings>");

        // An element holding 0 reads as false even with true as the default; the InnerText check
        // shows reading does not rewrite the stored text.
        Assert.False(document.DocumentElement.ReadElement("Enabled", true));
        Assert.Equal("0", document.DocumentElement.InnerText);
    }

    [Fact]
    public void TemporaryFiles_AreMadeInThisInstancesFolder_AndRemovedOnClosing()
    {
        var names = TemporaryFileManager.GetRandomTemporaryFilenames(2, true, ".tmp");
        // The folder must be ensured before the first file is written into it.
        Assert.True(TemporaryFileManager.EnsureTemporaryFilesDirectoryExists());
        File.WriteAllText(names[0], "x");

        Assert.NotEqual(names[0], names[1]);
        Assert.Equal(TemporaryFileManager.TemporaryFilesDirectory, Path.GetDirectoryName(names[0]));
        Assert.True(TemporaryFileManager.TemporaryFilesDirectoryIsUniqueToThisApplicationInstance);

        // Clean-up is expected to remove both the written file and the folder itself.
        TemporaryFileManager.CleanUpForApplicationClosing();

        Assert.False(File.Exists(names[0]));
        Assert.False(Directory.Exists(TemporaryFileManager.TemporaryFilesDirectory));
    }

    [Fact]
    public void TemporaryFilesFolder_StaysThisInstances_WhenTheThreadThatFirstUsedItHasEnded()
    {
        // A second AppDomain with this domain's setup stands in for another application instance;
        // its folder is first used from a worker thread that has ended before the lock is probed.
        var instance = AppDomain.CreateDomain("instance", null, AppDomain.CurrentDomain.SetupInformation);
        string folder = null;
        try
        {
            instance.DoCallBack(FirstUseFromAWorkerThread);
            folder = (string)instance.GetData("folder");
            // The folder's name parses as a long, which the non-public CreateMutexName turns back
            // into the lock's name.
            var name = typeof(TemporaryFileManager).GetMethod("CreateMutexName", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { long.Parse(Path.GetFileName(folder), CultureInfo.InvariantCulture) });

            // as another instance's clean-up tries to take the folder's lock before it deletes the folder
            var taken = (IDisposable)typeof(TemporaryFileManager).GetMethod("TryAcquireMutex", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new[] { name });
            // Dispose runs before the assertion, so a lock that was acquired is released even when
            // the test then fails; null means the lock is still held for the other domain.
            taken?.Dispose();

            Assert.Null(taken);
        }
        finally
        {
            // The domain is unloaded first, then its folder is deleted recursively, since this
            // test never runs clean-up for that domain.
            AppDomain.Unload(instance);
            if (folder != null)
                Directory.Delete(folder, true);
        }
    }

    private static void FirstUseFromAWorkerThread()
    {
        // SetData hands the folder path back to the caller's GetData; Join makes sure it is set
        // before DoCallBack returns.
        var worker = new Thread(() => AppDomain.CurrentDomain.SetData("folder", TemporaryFileManager.TemporaryFilesDirectory));
        worker.Start();
        worker.Join();
    }

    [Fact]
    public void ZxRandom_GivesDifferentValuesFromZeroToBelowOne()
    {
        // Seed 1 makes the ten values repeatable; a HashSet count of ten means none repeats.
        var random = new ZxRandom(1);
        var values = new double[10];
        for (int i = 0; i < values.Length; i++)
            values[i] = random.NextDouble();

        Assert.All(values, value => Assert.True(value >= 0 && value < 1, value.ToString(CultureInfo.InvariantCulture)));
        Assert.Equal(values.Length, new System.Collections.Generic.HashSet<double>(values).Count);
    }

    [Fact]
    public void BitRanges_ReadInEitherByteOrder_WithTheSign()
    {
        // Bits 0-15 little-endian give 0x34 + 0x12 * 256 = 0x1234; bits 16-23 are 0xF0 = 240,
        // which signed over 8 bits is 240 - 256 = -16; 16 + 9 = 25 bits runs past the array's 24
        // and throws.
        var bytes = new byte[] { 0x34, 0x12, 0xF0 };

        Assert.Equal(0x1234UL, bytes.ConvertBitRangeToUInt64(0, 16, ByteOrder.LittleEndian));
        Assert.Equal(0x3412UL, bytes.ConvertBitRangeToUInt64(8, 16, ByteOrder.MSBFirst));
        Assert.Equal(-16L, bytes.ConvertBitRangeToInt64(16, 8, ByteOrder.LSBFirst));
        Assert.Throws<ArgumentOutOfRangeException>(() => bytes.ConvertBitRangeToUInt64(16, 9, ByteOrder.LittleEndian));
    }

    [Fact]
    public void DisposeActionStream_CallsTheActionWhenDisposed_AndStringsConvert()
    {
        Stream disposed = null;
        var inner = "ab".ToMemoryStream();

        // The action receives the wrapped stream itself, and the wrapper disposes the inner
        // stream, so reading it afterwards throws.
        new DisposeActionStream(inner, s => disposed = s).Dispose();

        Assert.Same(inner, disposed);
        Assert.Throws<ObjectDisposedException>(() => inner.ReadByte());
        // Each pair of hex characters becomes one byte; with true, EncloseInSingleQuotes doubles
        // the quote inside the text.
        Assert.Equal(new byte[] { 0x0A, 0xFF }, "0AFF".HexPairsToByteArray());
        Assert.Equal("'it''s'", "it's".EncloseInSingleQuotes(true));
    }
}
