/*
 * Two range choices for y-axis auto-scaling; Signal is value 0, so it is the default.
 */
namespace BrivaVik.Controls;

public enum AutoScaleYRanges
{
  Signal,

  Visible
}
