using System.IO;
using System.Linq;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalExport (src/Signals/SignalExport.cs): the host's export of signals to delimited text.
    public class SignalExportTests
    {
        public SignalExportTests() => Ipp.Register();

        [Fact]
        public void EverySampleOfALongerLaterSignalIsExported()
        {
            string file = SignalJobTests.TempFile(".csv");
            try
            {
                SignalExport.ToDelimitedTextFile(file, ',', new SignalF(2, 1, new[] { 1f, 2f }), new SignalF(3, 1, new[] { 5f, 6f, 7f }));

                // Skip(1) drops the header. Each row holds x then y for each signal, and the
                // shorter first signal leaves its two cells empty on the third row.
                Assert.Equal(new[] { "0,1,0,5", "1,2,1,6", ",,2,7" }, File.ReadAllLines(file).Skip(1).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FirstPointOfAnXYSignalIsExported()
        {
            var xy = new XYSignalD();
            xy.AddSample(0.5, 3);
            xy.AddSample(1.5, 4);
            string file = SignalJobTests.TempFile(".csv");
            try
            {
                SignalExport.ToDelimitedTextFile(file, ',', xy);

                // An XY signal's values are written quoted. The row after the header must hold the
                // first point, 0.5 and 3.
                Assert.Equal(new[] { "\"0.5\",\"3\"", "\"1.5\",\"4\"" }, File.ReadAllLines(file).Skip(1).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
