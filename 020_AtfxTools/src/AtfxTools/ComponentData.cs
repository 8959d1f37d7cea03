/*
 * Wraps a named sequence of numeric samples as a channel that reports its metadata and writes its
 * values as raw binary. The static ComponentData factory chooses a BinaryWriter write action and a
 * byte width for double, float, short or int data. The generic class maps the element type to ODS
 * and type-spec data types when it is constructed. Callers then read DataItemCount, TimeString and
 * units details, and call WriteToStream to emit the values in enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace AtfxTools;

public static class ComponentData
{

    public static ComponentData<double> Create(string name,
                                               IEnumerable<double> data,
                                               bool isTimeData = false,
                                               int? obdiiPid = null,
                                               string? pidDescription = null,
                                               string? pidFormula = null,
                                               string? unitsSymbol = null,
                                               double timeOfFirstSampleInSeconds = double.NaN,
                                               double timeBetweenSamplesInSeconds = double.NaN)
    {
        // The lambda binds to BinaryWriter.Write(double), so each value takes eight bytes,
        // matching the sizeof(double) passed as BytesPerValue; the float, short and int overloads
        // pair four, two and four bytes the same way.
        return new ComponentData<double>(name, sizeof(double), data, (stream, item) => stream.Write(item), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, timeOfFirstSampleInSeconds, timeBetweenSamplesInSeconds);
    }

    public static ComponentData<float> Create(string name,
                                              IEnumerable<float> data,
                                              bool isTimeData = false,
                                              int? obdiiPid = null,
                                              string? pidDescription = null,
                                              string? pidFormula = null,
                                              string? unitsSymbol = null,
                                              double startValue = double.NaN,
                                              double difference = double.NaN)
    {
        return new ComponentData<float>(name, sizeof(float), data, (stream, item) => stream.Write(item), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
    }

    public static ComponentData<short> Create(string name,
                                              IEnumerable<short> data,
                                              bool isTimeData = false,
                                              int? obdiiPid = null,
                                              string? pidDescription = null,
                                              string? pidFormula = null,
                                              string? unitsSymbol = null,
                                              double startValue = double.NaN,
                                              double difference = double.NaN)
    {
        return new ComponentData<short>(name, sizeof(short), data, (stream, item) => stream.Write(item), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
    }

    public static ComponentData<int> Create(string name,
                                            IEnumerable<int> data,
                                            bool isTimeData = false,
                                            int? obdiiPid = null,
                                            string? pidDescription = null,
                                            string? pidFormula = null,
                                            string? unitsSymbol = null,
                                            double startValue = double.NaN,
                                            double difference = double.NaN)
    {
        return new ComponentData<int>(name, sizeof(int), data, (stream, item) => stream.Write(item), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
    }

}

public class ComponentData<T> : IComponentData
{

    internal ComponentData(string name,
                           int bytesPerValue,
                           IEnumerable<T> data,
                           Action<BinaryWriter, T> writeAction,
                           int? obdiiPid = null,
                           string? pidDescription = null,
                           string? pidFormula = null,
                           string? unitsSymbol = null,
                           bool isTimeData = false,
                           double startValue = double.NaN,
                           double difference = double.NaN)
    {
        Name = name;
        BytesPerValue = bytesPerValue;
        // A null symbol becomes an empty string, so UnitsSymbol is never null and neither is the
        // symbol handed to GetUnitsDescription results.
        UnitsSymbol = unitsSymbol ?? string.Empty;
        this.startValue = startValue;
        stepDifference = difference;
        // A null sequence becomes empty: DataItemCount is then 0 and WriteToStream writes nothing.
        dataValues = data ?? Array.Empty<T>();
        valueWriter = writeAction;

        // Type support is checked at run time, not by a constraint on T: if either conversion
        // returns null for typeof(T), construction throws AtfxWriterException.
        OdsDataType? odsDataType = AtfxTypeConversion.ConvertDotNetNumberTypeToOdsType(typeof(T));
        TypeSpecDataType? typeSpecDataType = AtfxTypeConversion.ConvertDotNetNumberTypeToTypeSpecDataType(typeof(T));

        if (odsDataType is null || typeSpecDataType is null)
            throw new AtfxWriterException("Unhandled type ");

        OdsDataType = odsDataType.Value;
        TypeSpecDataType = typeSpecDataType.Value;
        ObdiiPidId = obdiiPid;
        PidDescription = pidDescription;
        PidFormula = pidFormula;
        timeFlag = isTimeData;
    }

    /// <summary>
    /// Both values feed only TimeString, which describes sample time as startValue plus N times
    /// stepDifference; they default to NaN when no timing is given.
    /// </summary>
    private readonly double startValue;
    private readonly double stepDifference;
    private readonly Action<BinaryWriter, T> valueWriter;
    private readonly IEnumerable<T> dataValues;

    public string Name { get; }

    public int DataItemCount
    {
        get
        {
            // A RepeatingValuesEnumerable reports its own Count without walking the data; any
            // other sequence goes through LINQ Count(), which may enumerate it fully, and
            // WriteToStream enumerates it again.
            if (dataValues is RepeatingValues.RepeatingValuesEnumerable<T> repeatingDataEnumerable)
                return repeatingDataEnumerable.Count;
            return dataValues.Count();
        }
    }

    /// <summary>
    /// Non-time components return an empty string. The values are cast to decimal so small steps
    /// print in plain notation: start 0 and step 1e-5 give "0 + N * 0.00001" rather than "1E-05".
    /// Casting NaN to decimal throws OverflowException, so a time component built without start and
    /// step values throws here.
    /// </summary>
    public string TimeString => IsTimeData is false
                              ? string.Empty
                              : ((decimal)startValue).ToString(CultureInfo.InvariantCulture) + " + N * " + ((decimal)stepDifference).ToString(CultureInfo.InvariantCulture);
    public int BytesPerValue { get; }
    public string UnitsSymbol { get; }
    public int? ObdiiPidId { get; }
    public string? PidDescription { get; }
    public string? PidFormula { get; }
    public OdsDataType OdsDataType { get; }
    public TypeSpecDataType TypeSpecDataType { get; }
    public bool IsTimeData => timeFlag;

    /// <summary>
    /// Only the UNIT type carries the PID. With UNIT and PID 12 the result holds 12, while a
    /// missing PID or any other unit type leaves the UnitsDescription default of 0.
    /// </summary>
    public UnitsDescription GetUnitsDescription(AtfxEnums.UnitType unitType)
    {
        return unitType == AtfxEnums.UnitType.UNIT
            ? ObdiiPidId is not null ? new UnitsDescription(unitType, UnitsSymbol, ObdiiPidId.Value) : new UnitsDescription(unitType, UnitsSymbol)
            : new UnitsDescription(unitType, UnitsSymbol);
    }

    private readonly bool timeFlag;

    public void WriteToStream(Stream stream)
    {
        // leaveOpen keeps the caller's stream usable after the writer is disposed; disposal
        // flushes the buffered bytes into it.
        const bool leaveOpen = true;
        using var writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen);

        // Values are written back to back with no header, so with the factories' write actions the
        // byte count is DataItemCount times BytesPerValue.
        foreach (T item in dataValues)
            valueWriter(writer, item);
    }
}
