/*
 * Immutable text line with bold flag and spacing above it.
 */
namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public record ResolutionDialogTextItem(string Text, bool Bold, int GapAbove);
}
