using System.IO;
using System.Linq;
using System.Text;
using NoiseVibrationHarshness.FrequencyMasks;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    public sealed class MaskTests
    {
        // N16: a frequency mask CSV made by the test imports with its units and points.
        [Fact]
        public void N16_AMaskCsvImports()
        {
            var csv = new MemoryStream(Encoding.UTF8.GetBytes("Frequency (Hz),Limit (g)\r\n10,0.5\r\n\r\n20,0.25\r\n"));

            var mask = FrequencyMask.ImportCsvData(csv);

            Assert.True(mask.Visible);
            Assert.Equal(new[] { 10.0, 20.0 }, mask.MaskPoints.Select(p => p.FrequencyValue));
            Assert.Equal(new[] { 0.5, 0.25 }, mask.MaskPoints.Select(p => p.LimitYValue));
        }
    }
}
