using System;
using System.Linq;
using AtfxTools;
using Xunit;

namespace AtfxTools.Tests
{
    public class AtfxTypeConversionTests
    {
        [Fact]
        public void OdsTypeNamesReadBackAsWritten()
        {
            foreach (TypeSpecDataType type in Enum.GetValues(typeof(TypeSpecDataType)))
            {
                // Names are read back case-insensitively: TypeSpec names upper-cased, ODS names
                // lower-cased, must still parse.
                Assert.Equal(type, AtfxTypeConversion.ConvertStringToTypeSpecDataType(AtfxTypeConversion.ConvertTypeSpecDataTypeToString(type).ToUpperInvariant()));
            }

            // Distinct skips enum names that share a value, which would otherwise be tested twice.
            foreach (OdsDataType type in Enum.GetValues(typeof(OdsDataType)).Cast<OdsDataType>().Distinct())
            {
                Assert.Equal(type, AtfxTypeConversion.ConvertStringToOdsDataType(AtfxTypeConversion.ConvertOdsDataTypeToString(type).ToLowerInvariant()));
            }

            Assert.Equal("DT_DOUBLE", AtfxTypeConversion.ConvertOdsDataTypeToString(OdsDataType.Double));
            // 678 ms gives six fraction digits: .678000.
            Assert.Equal("20240102030405.678000", AtfxTypeConversion.ConvertDateTimeToTDate(new DateTime(2024, 1, 2, 3, 4, 5, 678)));
            // BitInt has no ODS data type and throws.
            Assert.Throws<AtfxWriterException>(() => AtfxTypeConversion.ConvertToOdsDataType(TypeSpecDataType.BitInt));
        }
    }
}
