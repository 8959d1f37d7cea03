/*
 * Rectangle list that hit-tests a point against every rectangle.
 */
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers;

public class RectangleList : List<Rectangle> {

    public bool Contains(Point pt) => this.Any(a => a.Contains(pt));

}
