using System.IO;
using AtfxTools.AtfxEnums;

namespace AtfxTools
{
    /// <summary>
    /// One column of recorded values (or the time axis) as the ATFX writer reads it; made by <see cref="ComponentData.Create(string, IEnumerable{double}, bool, int?, string?, string?, string?, double, double)"/>.
    /// </summary>
    public interface IComponentData
    {
        string Name { get; }
        int DataItemCount { get; }
        string TimeString { get; }
        int BytesPerValue { get; }
        string UnitsSymbol { get; }
        int? ObdiiPidId { get; }
        string? PidDescription { get; }
        string? PidFormula { get; }
        OdsDataType OdsDataType { get; }
        TypeSpecDataType TypeSpecDataType { get; }
        bool IsTimeData { get; }

        UnitsDescription GetUnitsDescription(UnitType unitType);

        void WriteToStream(Stream stream);
    }
}
