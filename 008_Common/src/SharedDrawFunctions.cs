namespace MelnoZa.Common.Controls;

using System.Windows.Forms;
using System.Drawing;
using System;
using System.Collections.Generic;
using Velbebex.Common.Controls;
using BrivaVik.Ranges;


public class SharedDrawFunctions
{
  /// <summary>
  /// Transform a continuous rectangle (height can be negative, width is positive)
  /// to a gdi rectangle (with rounding)
  /// </summary>
  /// <param name="rect"></param>
  /// <returns></returns>
  public static Rectangle TransformZoomRectangle(Rectangle rect)
  {
    // A negative width or height means the rectangle was dragged left or up, so the origin moves
    // to the opposite edge. Example: X=100, Width=-30 gives X=70, Width=30.
    var rX = rect.Width < 0 ? rect.X + rect.Width : rect.X;
    var rY = rect.Height < 0 ? rect.Y + rect.Height : rect.Y;
    var rW = Math.Abs(rect.Width);
    var rH = Math.Abs(rect.Height);
    return new Rectangle(rX, rY, rW, rH);
  }
  /// <summary>
  /// calcuate the range (horizontal)
  /// based on 
  /// 1. a selected region in device (pixel)
  /// 2. the corrsponding data range in past in dimension
  /// </summary>
  /// <param name="range">dimension of data</param>
  /// <param name="selectedRegion"> selected region in DEVICE COORDINATE (pixel), must be in fall in data region</param>
  /// <param name="dataRegion">the data region that the data range is corresponded to in device</param>
  /// <returns>the new range</returns>
  public static RangeF RangeOfRegionX(RangeF range, Rectangle selectedRegion, Rectangle dataRegion)
  {
    var startInRegion = selectedRegion.X - dataRegion.X;
    // Data units per pixel. Example: range 0..200 over a 400 px data region gives 0.5; a selection
    // starting 40 px in and 100 px wide maps to 20..70.
    var scale = range.Length / dataRegion.Width;
    var low = range.Low + startInRegion * scale;
    var high = range.Low + ((startInRegion + selectedRegion.Width) * scale);
    return new RangeF((float)low, (float)high);

  }
  /// <summary>
  /// calcuate the range (vertical)
  /// based on 
  /// 1. a selected region in device (pixel)
  /// 2. the corrsponding data range in past in dimension
  /// </summary>
  /// <param name="range">dimension of data</param>
  /// <param name="selectedRegion"> selected region in DEVICE COORDINATE (pixel), must be in fall in data region</param>
  /// <param name="dataRegion">the data region that the data range is corresponded to in device</param>
  /// <returns>the new range</returns>
  public static RangeF RangeOfRegionY(RangeF range, Rectangle selectedRegion, Rectangle dataRegion)
  {
    // data goes from high going down, rect y is from top going down
    var startInRegion = selectedRegion.Y - dataRegion.Y;
    var scale = range.Length / dataRegion.Height;
    // Pixel Y grows downward while data grows upward, so the bottom of the selection gives the low
    // value. Example: range 0..100, height 200, selection 50 px down and 100 px tall: low = 100 -
    // 150*0.5 = 25, high = 100 - 50*0.5 = 75.
    var low = range.Low + range.Length - ((startInRegion + selectedRegion.Height) * scale);
    var high = range.Low + range.Length - startInRegion * scale;
    return new RangeF((float)low, (float)high);
  }
}
