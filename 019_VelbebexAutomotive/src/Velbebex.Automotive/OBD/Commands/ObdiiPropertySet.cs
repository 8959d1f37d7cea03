namespace Velbebex.Automotive.OBD.Commands;

public enum ObdiiPropertySet
{
    ApplicationSettings,
    ImportAndExport,
    PddataFile
}
