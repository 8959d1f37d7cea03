/*
 * Single-member enum for the y-axis auto-scale mode; Free is value 0, so every default instance
 * holds it.
 */
namespace BrivaVik.Controls;

public enum AutoScaleYModes
{
  Free
}
