/*
 * Covers SignalI persistence and concatenation, and SignalUS concatenation and casts, by checking
 * lengths and the physical values from GetValue.
 */
using System.IO;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // The two SignalUS.cs files: src/Common (SignalI) and src/Signals (SignalUS).
    public class SignalUSTests
    {
        public SignalUSTests() => Ipp.Register();

        [Fact]
        public void EmptyIntSignalWrittenBetweenOthersKeepsTheFileReadable()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // An empty SignalI written ahead of another signal must use exactly its own bytes, so
            // that the next signal loads intact.
            new SignalI(new int[0]).Save(writer);
            new SignalS(new short[] { 4, 5 }, 1, 1).Save(writer);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            Assert.Equal(0, Assert.IsType<SignalI>(Signal.LoadOne(reader)).Length);
            Assert.Equal(new short[] { 4, 5 }, Assert.IsType<SignalS>(Signal.LoadOne(reader)).Data);
        }

        [Fact]
        public void ConcatenatedIntSignalHoldsTheSamplesOfBoth()
        {
            var a = new SignalI(new[] { 1, 2 });
            // The instance Concatenate extends a itself.
            a.Concatenate(new SignalI(new[] { 3, 4, 5 }));

            Assert.Equal(5, a.Length);
            Assert.Equal(5, a.GetValue(4));
        }

        [Fact]
        public void UnsignedSignalsWithDifferentOffsetsConcatenateToTheirValues()
        {
            var a = new SignalUS(0, 1, 10, 0.001, new ushort[] { 1000, 2000 });
            var b = new SignalUS(0, 1, -30, 0.001, new ushort[] { 1000 });

            // The result must keep each sample's physical value even though a and b use different
            // offsets.
            SignalUS r = SignalUS.Concatenate(a, b);

            Assert.Equal(3, r.Length);
            // 10 + 0.001 × 1000 = 11 and 10 + 0.001 × 2000 = 12. From b, −30 + 0.001 × 1000 = −29.
            Assert.Equal(11, r.GetValue(0), 2);
            Assert.Equal(12, r.GetValue(1), 2);
            Assert.Equal(-29, r.GetValue(2), 2);
        }

        [Fact]
        public void ByteAndSignedByteSignalsConvertToUnsignedWithTheirValues()
        {
            var b = new SignalB(0, 1, -1, 0.5, new byte[] { 0, 255 });
            var sb = new SignalSB(0, 1, 2, 0.25, new sbyte[] { -128, 127 });

            SignalUS fromB = (SignalUS)b;
            SignalUS fromSB = (SignalUS)sb;

            // From b, −1 + 0.5 × 0 = −1 and −1 + 0.5 × 255 = 126.5.
            Assert.Equal(-1, fromB.GetValue(0), 6);
            Assert.Equal(126.5, fromB.GetValue(1), 6);
            // From sb, 2 + 0.25 × (−128) = −30 and 2 + 0.25 × 127 = 33.75. Negative raw samples
            // survive the cast to an unsigned type.
            Assert.Equal(-30, fromSB.GetValue(0), 6);
            Assert.Equal(33.75, fromSB.GetValue(1), 6);
        }
    }
}
