namespace AtfxTools
{
    /// <summary>
    /// The ASAM ODS data types (ODS <c>DataType</c>, values as in the ODS IDL).
    /// The other names are the spellings the element classes use for the same types.
    /// </summary>
    public enum OdsDataType
    {
        Unknown = 0,
        String = 1,
        Short = 2,
        Float = 3,
        Boolean = 4,
        Byte = 5,
        Long = 6,
        Double = 7,
        LongLong = 8,
        Id = 9,
        Date = 10,
        ByteStr = 11,
        Blob = 12,
        Complex = 13,
        DComplex = 14,
        ExternalReference = 28,
        Enum = 30,

        DT_UNKNOWN = Unknown,
        DT_STRING = String,
        DT_SHORT = Short,
        DT_FLOAT = Float,
        DT_BOOLEAN = Boolean,
        DT_BYTE = Byte,
        DT_LONG = Long,
        DT_DOUBLE = Double,
        DT_LONGLONG = LongLong,
        DT_ID = Id,
        DT_DATE = Date,
        DT_BYTESTR = ByteStr,
        DT_BLOB = Blob,
        DT_COMPLEX = Complex,
        DT_DCOMPLEX = DComplex,
        DT_EXTERNALREFERENCE = ExternalReference,
        DT_ENUM = Enum,

        STRING = String,
        LONG = Long,
        ENUMERATION = Enum,
        Enumeration = Enum,
        ODS_AIDT_STRING = String,
        aa_double = Double,
        aa_longlong = LongLong,
        aa_enum = Enum
    }
}
