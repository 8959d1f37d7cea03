// ReSharper disable InconsistentNaming

using System;

using System.Globalization;

namespace AtfxTools
{
  /// <summary>
  /// Stateless conversions between .NET numeric types, the OdsDataType and TypeSpecDataType enums
  /// and their string forms. The string-based methods compare against or return entries from
  /// StringTable, and every switch throws for a value it has no arm for rather than returning a
  /// default.
  /// </summary>
  public static class AtfxTypeConversion
  {
    /// <summary>
    /// Builds a fixed-width timestamp of 14 digits, a dot and 6 fractional digits from the
    /// components of value, with no time-zone or Kind conversion. Anything finer than a millisecond
    /// is dropped, and the result is never null despite the nullable return type.
    /// </summary>
    public static string? ConvertDateTimeToTDate(DateTime value)
    {
      // DateTime.Year is at most 9999, so padding to four digits keeps the year field always
      // exactly four characters; year 5 becomes "0005".
      var year = value.Year.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0');
      var month = value.Month.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
      var day = value.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
      var hour = value.Hour.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
      var minute = value.Minute.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
      var second = value.Second.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
      // The fraction field is in microseconds, built by scaling milliseconds by 1000. For example,
      // millisecond 7 gives 7000, padded to "007000", and 999 gives 999000, which fills all six
      // digits without overflow.
      var ms = (value.Millisecond * 1000).ToString(CultureInfo.InvariantCulture).PadLeft(6, '0');
      // Each field has a fixed width and there are no separators except the dot, so readers can
      // split the string by position. Hour 7, minute 8 and second 9 contribute "070809".
      return $"{year}{month}{day}{hour}{minute}{second}.{ms}";
    }

    /// <summary>
    /// Returns null for any type that has no ODS mapping, instead of throwing.
    /// </summary>
    public static string? ConvertDotNetNumberTypeToOdsTypeAsString(Type t)
    {
      // The lookup goes through the OdsDataType enum first, so this method and
      // ConvertDotNetNumberTypeToOdsType always agree on which types are supported.
      var tsType = ConvertDotNetNumberTypeToOdsType(t);
      // The only possible enum values here are Float, Double, Short, Long and LongLong, and
      // ConvertOdsDataTypeToString has an arm for each, so it cannot throw on this path.
      return tsType != null ? ConvertOdsDataTypeToString(tsType.Value) : null;
    }

    /// <summary>
    /// Matches only the exact types float, double, short, int and long. Nullable forms, byte,
    /// unsigned types and decimal all fall through to null.
    /// </summary>
    public static OdsDataType? ConvertDotNetNumberTypeToOdsType(Type t)
    {
      if (t == typeof(float))
        return OdsDataType.Float;
      if (t == typeof(double))
        return OdsDataType.Double;
      if (t == typeof(short))
        return OdsDataType.Short;
      // A .NET int is 32 bits and maps to Long, while a 64-bit long maps to LongLong below. Keep
      // these two arms paired if the mapping changes.
      if (t == typeof(int))
        return OdsDataType.Long;
      if (t == typeof(long))
        return OdsDataType.LongLong;
      return null;
    }

    /// <summary>
    /// Uses the same five types as ConvertDotNetNumberTypeToOdsType. For each of them, the result
    /// equals passing that method's result through ConvertToTypeSpecDataType; for example, int
    /// gives Long and then Long, and float gives Float and then IeeeFloat4.
    /// </summary>
    public static TypeSpecDataType? ConvertDotNetNumberTypeToTypeSpecDataType(Type t)
    {
      if (t == typeof(float))
        return TypeSpecDataType.IeeeFloat4;
      if (t == typeof(double))
        return TypeSpecDataType.IeeeFloat8;
      if (t == typeof(short))
        return TypeSpecDataType.Short;
      if (t == typeof(int))
        return TypeSpecDataType.Long;
      if (t == typeof(long))
        return TypeSpecDataType.LongLong;
      return null;
    }

    /// <summary>
    /// Parses without regard to case, so mixed-case input is accepted. A null s throws
    /// NullReferenceException from ToLowerInvariant before any comparison.
    /// </summary>
    public static TypeSpecDataType ConvertStringToTypeSpecDataType(string s)
    {
      // Lower-casing happens once, and each arm below then uses an ordinal ==. A table entry can
      // therefore only ever match if it is itself entirely lower-case.
      var lower = s.ToLowerInvariant();
      // The arms are tested top to bottom, and the first equal entry wins. An unmatched string
      // throws ArgumentOutOfRangeException carrying the lower-cased value, not the caller's
      // original spelling.
      return lower switch
      {
        _ when lower == StringTable.acb(15250) => TypeSpecDataType.Boolean,
        _ when lower == StringTable.acb(14903) => TypeSpecDataType.Byte,
        _ when lower == StringTable.acb(14972) => TypeSpecDataType.Short,
        _ when lower == StringTable.acb(14913) => TypeSpecDataType.Long,
        _ when lower == StringTable.acb(15019) => TypeSpecDataType.LongLong,
        _ when lower == StringTable.acb(15317) => TypeSpecDataType.IeeeFloat4,
        _ when lower == StringTable.acb(15355) => TypeSpecDataType.IeeeFloat8,
        _ when lower == StringTable.acb(15055) => TypeSpecDataType.ShortBigEndian,
        _ when lower == StringTable.acb(15015) => TypeSpecDataType.LongBigEndian,
        _ when lower == StringTable.acb(15061) => TypeSpecDataType.LongLongBigEndian,
        _ when lower == StringTable.acb(15093) => TypeSpecDataType.Ieeefloat4BigEndian,
        _ when lower == StringTable.acb(14598) => TypeSpecDataType.Ieeefloat8BigEndian,
        _ when lower == StringTable.acb(14675) => TypeSpecDataType.String,
        _ when lower == StringTable.acb(14855) => TypeSpecDataType.ByteStr,
        _ when lower == StringTable.acb(14615) => TypeSpecDataType.ByteStrBigEndian,
        _ when lower == StringTable.acb(14981) => TypeSpecDataType.SByte,
        _ when lower == StringTable.acb(14695) => TypeSpecDataType.SByteFlagsBigEndian,
        _ when lower == StringTable.acb(14697) => TypeSpecDataType.UShort,
        _ when lower == StringTable.acb(14708) => TypeSpecDataType.UShortBigEndian,
        _ when lower == StringTable.acb(15004) => TypeSpecDataType.ULong,
        _ when lower == StringTable.acb(15066) => TypeSpecDataType.ULongBigEndian,
        _ when lower == StringTable.acb(14641) => TypeSpecDataType.StringUtf8,
        _ when lower == StringTable.acb(14726) => TypeSpecDataType.StringUtf8FlagsBigEndian,
        _ when lower == StringTable.acb(14868) => TypeSpecDataType.BitInt,
        _ when lower == StringTable.acb(14658) => TypeSpecDataType.BitIntBigEndian,
        _ when lower == StringTable.acb(15027) => TypeSpecDataType.BitUint,
        _ when lower == StringTable.acb(15077) => TypeSpecDataType.BitUIntBigEndian,
        _ when lower == StringTable.acb(14765) => TypeSpecDataType.BitIeeeFloat,
        _ when lower == StringTable.acb(14780) => TypeSpecDataType.BitIeeeFloatBigEndian,
        _ when lower == StringTable.acb(14624) => TypeSpecDataType.ByteStrLittleEndian,
        _ => throw new ArgumentOutOfRangeException(StringTable.acb(14791), lower, null),
      };
    }

    /// <summary>
    /// Covers every named TypeSpecDataType member. A value cast from an undefined integer reaches
    /// the discard arm and throws. The keys differ from those in ConvertStringToTypeSpecDataType,
    /// so this method's output is not assumed to parse back through that method.
    /// </summary>
    public static string ConvertTypeSpecDataTypeToString(TypeSpecDataType dataType) => dataType switch
    {
      TypeSpecDataType.Boolean => StringTable.acb(12786),
      TypeSpecDataType.Byte => StringTable.acb(12303),
      TypeSpecDataType.Short => StringTable.acb(12295),
      TypeSpecDataType.Long => StringTable.acb(12318),
      TypeSpecDataType.LongLong => StringTable.acb(12310),
      TypeSpecDataType.IeeeFloat4 => StringTable.acb(12322),
      TypeSpecDataType.IeeeFloat8 => StringTable.acb(12351),
      TypeSpecDataType.ShortBigEndian => StringTable.acb(12340),
      TypeSpecDataType.LongBigEndian => StringTable.acb(12359),
      TypeSpecDataType.LongLongBigEndian => StringTable.acb(12371),
      TypeSpecDataType.Ieeefloat4BigEndian => StringTable.acb(12387),
      TypeSpecDataType.Ieeefloat8BigEndian => StringTable.acb(12412),
      TypeSpecDataType.String => StringTable.acb(12429),
      TypeSpecDataType.ByteStr => StringTable.acb(12443),
      TypeSpecDataType.ByteStrBigEndian => StringTable.acb(12432),
      TypeSpecDataType.SByte => StringTable.acb(12453),
      TypeSpecDataType.SByteFlagsBigEndian => StringTable.acb(12492),
      TypeSpecDataType.UShort => StringTable.acb(12497),
      TypeSpecDataType.UShortBigEndian => StringTable.acb(14091),
      TypeSpecDataType.ULong => StringTable.acb(14121),
      TypeSpecDataType.ULongBigEndian => StringTable.acb(14174),
      TypeSpecDataType.StringUtf8 => StringTable.acb(14185),
      TypeSpecDataType.StringUtf8FlagsBigEndian => StringTable.acb(14202),
      TypeSpecDataType.BitInt => StringTable.acb(14209),
      TypeSpecDataType.BitIntBigEndian => StringTable.acb(14238),
      TypeSpecDataType.BitUint => StringTable.acb(14255),
      TypeSpecDataType.BitUIntBigEndian => StringTable.acb(14267),
      TypeSpecDataType.BitIeeeFloat => StringTable.acb(14283),
      TypeSpecDataType.BitIeeeFloatBigEndian => StringTable.acb(14298),
      TypeSpecDataType.ByteStrLittleEndian => StringTable.acb(14317),
      _ => throw new ArgumentOutOfRangeException(StringTable.acb(14334), dataType, null),
    };

    /// <summary>
    /// Mirrors ConvertStringToTypeSpecDataType but upper-cases the input instead. A null s throws
    /// NullReferenceException, and an unmatched string throws ArgumentOutOfRangeException carrying
    /// the upper-cased value.
    /// </summary>
    public static OdsDataType ConvertStringToOdsDataType(string s)
    {
      // Each entry compared below can only match if it is entirely upper-case, because the
      // comparison after this line is ordinal.
      var upper = s.ToUpperInvariant();
      // Unknown is an ordinary parse result here, not an error. The error path is reserved for
      // strings that equal none of the seventeen entries.
      return upper switch
      {
        _ when upper == StringTable.acb(13912) => OdsDataType.Unknown,
        _ when upper == StringTable.acb(14034) => OdsDataType.String,
        _ when upper == StringTable.acb(13598) => OdsDataType.Short,
        _ when upper == StringTable.acb(13631) => OdsDataType.Float,
        _ when upper == StringTable.acb(13944) => OdsDataType.Boolean,
        _ when upper == StringTable.acb(13622) => OdsDataType.Byte,
        _ when upper == StringTable.acb(13646) => OdsDataType.Long,
        _ when upper == StringTable.acb(14064) => OdsDataType.Double,
        _ when upper == StringTable.acb(13678) => OdsDataType.LongLong,
        _ when upper == StringTable.acb(13686) => OdsDataType.Id,
        _ when upper == StringTable.acb(13638) => OdsDataType.Date,
        _ when upper == StringTable.acb(13958) => OdsDataType.ByteStr,
        _ when upper == StringTable.acb(13662) => OdsDataType.Blob,
        _ when upper == StringTable.acb(14024) => OdsDataType.Complex,
        _ when upper == StringTable.acb(13690) => OdsDataType.DComplex,
        _ when upper == StringTable.acb(13704) => OdsDataType.ExternalReference,
        _ when upper == StringTable.acb(13654) => OdsDataType.Enum,
        _ => throw new ArgumentOutOfRangeException(StringTable.acb(13715), upper, null),
      };
    }

    /// <summary>
    /// Has one arm for each of the seventeen OdsDataType members that the parser above recognises.
    /// Only values outside the enum's named members throw.
    /// </summary>
    public static string ConvertOdsDataTypeToString(OdsDataType dt) => dt switch
    {
      OdsDataType.Unknown => StringTable.acb(10541),
      OdsDataType.String => StringTable.acb(10554),
      OdsDataType.Short => StringTable.acb(10544),
      OdsDataType.Float => StringTable.acb(10575),
      OdsDataType.Boolean => StringTable.acb(10566),
      OdsDataType.Byte => StringTable.acb(10579),
      OdsDataType.Long => StringTable.acb(10603),
      OdsDataType.Double => StringTable.acb(10595),
      OdsDataType.LongLong => StringTable.acb(10617),
      OdsDataType.Id => StringTable.acb(10613),
      OdsDataType.Date => StringTable.acb(10639),
      OdsDataType.ByteStr => StringTable.acb(10631),
      OdsDataType.Blob => StringTable.acb(10652),
      OdsDataType.Complex => StringTable.acb(10644),
      OdsDataType.DComplex => StringTable.acb(10657),
      OdsDataType.ExternalReference => StringTable.acb(10685),
      OdsDataType.Enum => StringTable.acb(10688),
      _ => throw new ArgumentOutOfRangeException(nameof(dt), dt, null),
    };

    /// <summary>
    /// Maps an ODS type to the binary element type used when writing. Unknown, Id, Blob,
    /// ExternalReference and Enum have no element type and throw AtfxWriterException. The mapping
    /// loses information: Date becomes String, and Complex and DComplex become their scalar float
    /// widths. For example, Date goes to String here and comes back as String, not Date, through
    /// ConvertToOdsDataType.
    /// </summary>
    public static TypeSpecDataType ConvertToTypeSpecDataType(OdsDataType value) => value switch
    {
      OdsDataType.Unknown => throw new AtfxWriterException(StringTable.acb(10717)),
      OdsDataType.String => TypeSpecDataType.String,
      OdsDataType.Short => TypeSpecDataType.Short,
      OdsDataType.Float => TypeSpecDataType.IeeeFloat4,
      OdsDataType.Boolean => TypeSpecDataType.Boolean,
      OdsDataType.Byte => TypeSpecDataType.Byte,
      OdsDataType.Long => TypeSpecDataType.Long,
      OdsDataType.Double => TypeSpecDataType.IeeeFloat8,
      OdsDataType.LongLong => TypeSpecDataType.LongLong,
      OdsDataType.Id => throw new AtfxWriterException(StringTable.acb(10258)),
      OdsDataType.Date => TypeSpecDataType.String,
      OdsDataType.ByteStr => TypeSpecDataType.ByteStrLittleEndian,
      OdsDataType.Blob => throw new AtfxWriterException(StringTable.acb(10332)),
      OdsDataType.Complex => TypeSpecDataType.IeeeFloat4,
      OdsDataType.DComplex => TypeSpecDataType.IeeeFloat8,
      OdsDataType.ExternalReference => throw new AtfxWriterException(StringTable.acb(10447)),
      OdsDataType.Enum => throw new AtfxWriterException(nameof(OdsDataType.Enum)),
      _ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
    };

    /// <summary>
    /// Collapses byte-order and encoding variants onto one ODS type; for example, LongBigEndian and
    /// Long both give Long. Unsigned and signed-byte types map to a larger signed ODS type: SByte
    /// gives Short, UShort gives Long and ULong gives LongLong. The six bit-packed types throw
    /// AtfxWriterException. ByteStrLittleEndian gives ByteStr, which closes the round trip with
    /// ConvertToTypeSpecDataType, where ByteStr gives ByteStrLittleEndian.
    /// </summary>
    public static OdsDataType ConvertToOdsDataType(TypeSpecDataType value) => value switch
    {
      TypeSpecDataType.Boolean => OdsDataType.Boolean,
      TypeSpecDataType.Byte => OdsDataType.Byte,
      TypeSpecDataType.Short => OdsDataType.Short,
      TypeSpecDataType.Long => OdsDataType.Long,
      TypeSpecDataType.LongLong => OdsDataType.LongLong,
      TypeSpecDataType.IeeeFloat4 => OdsDataType.Float,
      TypeSpecDataType.IeeeFloat8 => OdsDataType.Double,
      TypeSpecDataType.ShortBigEndian => OdsDataType.Short,
      TypeSpecDataType.LongBigEndian => OdsDataType.Long,
      TypeSpecDataType.LongLongBigEndian => OdsDataType.LongLong,
      TypeSpecDataType.Ieeefloat4BigEndian => OdsDataType.Float,
      TypeSpecDataType.Ieeefloat8BigEndian => OdsDataType.Double,
      TypeSpecDataType.String => OdsDataType.String,
      TypeSpecDataType.ByteStr => OdsDataType.ByteStr,
      TypeSpecDataType.ByteStrBigEndian => OdsDataType.ByteStr,
      TypeSpecDataType.SByte => OdsDataType.Short,
      TypeSpecDataType.SByteFlagsBigEndian => OdsDataType.Short,
      TypeSpecDataType.UShort => OdsDataType.Long,
      TypeSpecDataType.UShortBigEndian => OdsDataType.Long,
      TypeSpecDataType.ULong => OdsDataType.LongLong,
      TypeSpecDataType.ULongBigEndian => OdsDataType.LongLong,
      TypeSpecDataType.StringUtf8 => OdsDataType.String,
      TypeSpecDataType.StringUtf8FlagsBigEndian => OdsDataType.String,
      TypeSpecDataType.BitInt => throw new AtfxWriterException(StringTable.acb(11835)),
      TypeSpecDataType.BitIntBigEndian => throw new AtfxWriterException(StringTable.acb(11938)),
      TypeSpecDataType.BitUint => throw new AtfxWriterException(StringTable.acb(11555)),
      TypeSpecDataType.BitUIntBigEndian => throw new AtfxWriterException(StringTable.acb(11620)),
      TypeSpecDataType.BitIeeeFloat => throw new AtfxWriterException(StringTable.acb(11749)),
      TypeSpecDataType.BitIeeeFloatBigEndian => throw new AtfxWriterException(StringTable.acb(11324)),
      TypeSpecDataType.ByteStrLittleEndian => OdsDataType.ByteStr,
      _ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
    };
  }
}
