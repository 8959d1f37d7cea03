/*
 * Choices that name sets of OBD-II properties, with Default as 0.
 */
namespace Velbebex.Automotive.OBD.Commands;

public enum ObdiiPropertySet
{
    Default,
    Common,
    Package,
    All,
    UserEditableOnly
}
