namespace AtfxTools.AtfxEnums
{
    [AtfxName("TachInputType")]
    public enum AtfxTachInputType
    {
        [AtfxName("scanTool")]
        ScanTool,
        [AtfxName("squareWave")]
        SquareWave,
        [AtfxName("static")]
        Static,
        [AtfxName("electricVehicle")]
        ElectricVehicle
    }
}
