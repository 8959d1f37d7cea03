/*
 * Tells whether a value changed through code or through user interaction.
 */
namespace QuavoRix.EventTypes;

public enum ValueChangeSource
{
    ProgrammaticChange,
    UserInteraction
}
