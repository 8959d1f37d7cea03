/*
 * Draws a vertical band marker with two stacked lines of 36-pixel bold text. The first line shows
 * the RPM in blue. When the readyForSpeed callback returns true, a red line with the speed and
 * unit follows, and then a 37-pixel square bitmap. The setters only store values, which OnPaint
 * reads on its next pass. OnPaint places the text right of the band if it fits on screen,
 * otherwise to its left, and records where the bitmap went so HitsImage can test points against
 * it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Units;

internal sealed class RpmRoadSpeedBand : VerticalBand, IVisible, IDisposable
{
    /// <summary>
    /// Called on every paint; decides whether the speed line and bitmap are drawn.
    /// </summary>
    private Func<bool> readyForSpeed;
    private static readonly CompositeFormat stackedStringFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.VerticalBandRpmRoadSpeed_RPM);
    /// <summary>
    /// Screen area of the last drawn bitmap, or Empty when it was not drawn, so HitsImage returns
    /// false until a paint runs with readyForSpeed true.
    /// </summary>
    private RectangleF boundingRectangle;
    private UnitBase unit;
    private uint speed;
    private uint rpm;
    private bool visible;

    public RpmRoadSpeedBand(Func<bool> readyForSpeed)
    {
        this.readyForSpeed = readyForSpeed;
        this.boundingRectangle = RectangleF.Empty;
        this.visible = true;
    }

    public void SetRangeX(RangeD rangeX)
    {
        base.rangeX = rangeX;
    }

    public UnitBase GetValueUnit() => this.unit;
    public void SetValueUnit(UnitBase unit) => this.unit = unit;

    public uint GetSpeed() => this.speed;
    public void SetSpeed(uint speed) => this.speed = speed;

    public uint GetRpm() => this.rpm;
    public void SetRpm(uint rpm) => this.rpm = rpm;

    #region IVisible

    public bool Visible { get => this.visible; set => this.visible = value; }

    public bool HitsImage(Point point) => boundingRectangle.Contains(point);

    #endregion

    public void Dispose()
    {
    }

    protected override void OnPaint(PaintEventArgs e, MarkerScreenArgs markerScreenArgs)
    {
        if(Visible)
        {
            base.OnPaint(e, markerScreenArgs);

            // The band's ranges are in signal units; these give screen pixels for placing the
            // text.
            var rangeX = markerScreenArgs.FromSignalX(this.RangeX);
            var rangeY = markerScreenArgs.FromSignalY(this.RangeY);

            using(var fontFamily = new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif))
            {
                using(var font = new Font(fontFamily, 36, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    var graphics = e.Graphics;

                    string rpmString = string.Format(CultureInfo.CurrentCulture, stackedStringFormat, GetRpm());
                    var rpmStringSize = graphics.MeasureString(rpmString, font);

                    var unitString = $"{GetSpeed()} {GetValueUnit()}";
                    var unitStringSize = graphics.MeasureString(unitString, font);

                    // Both lines share one left edge, so placement uses the wider of the two.
                    var elementWidth = (int)System.Math.Ceiling(System.Math.Max(rpmStringSize.Width, unitStringSize.Width));

                    var realScreenX = markerScreenArgs.RealScreenX;

                    var x = rangeX.Low + 20;
                    var xR = realScreenX.High;
                    int x0;

                    // Example: rangeX.Low 500, width 180, screen right edge 650 gives 520 + 180 =
                    // 700, which is over 650, so the text goes left at 500 - 180 - 20 = 300.
                    if (x + elementWidth <= xR)
                        x0 = x;
                    else
                        x0 = rangeX.Low - elementWidth - 20;

                    var y = rangeY.Low + 20;

                    graphics.DrawString(rpmString, font, Brushes.Blue, x0, y);

                    // Starts the speed line directly below the RPM line.
                    var yUnitString = (float)(y + rpmStringSize.Height);

                    if(readyForSpeed())
                    {
                        graphics.DrawString(unitString, font, Brushes.Red, x0, yUnitString);

                        this.boundingRectangle = new RectangleF(rangeX.Low + 92 + System.Math.Max(rpmStringSize.Width, unitStringSize.Width), (float)rangeY.Low + 41, 37, 37);

                        graphics.DrawImage(NoiseVibrationHarshness.Properties.Images.GetBitmap29(), boundingRectangle);
                    }
                    else
                    {
                        this.boundingRectangle = RectangleF.Empty;
                    }                                               
                }
            }
        }
    }
}
