/*
 * Two-valued flag whose False and True aliases equal Dependent and Independent.
 */
namespace AtfxTools.AtfxElements
{
    public enum IndependentFlag
    {
        Dependent=0,
        Independent=1,
        False = Dependent,
        True = Independent
    }
}
