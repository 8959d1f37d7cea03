/*
 * Engine layouts; VConfiguration maps to the AtfxName "vtype", not its member name.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("EngineConfiguration")]
    public enum EngineConfiguration
    {
        [AtfxName("inline")]
        Inline,
        [AtfxName("vtype")]
        VConfiguration,
        [AtfxName("flat")]
        Flat
    }
}
