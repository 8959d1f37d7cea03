using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Controls;

/// <summary>Provides a polar graph component.</summary>
public partial class PolarGraphComponent : Control
{
    #region Private Class Fields

    /// <summary>Provides the <see cref="PolarGraphComponent" /> base syncing root.</summary>
    private readonly Lock _componentSyncRoot;

    /// <summary>Provides the large drawing pen.</summary>
    private readonly Pen _penBold;

    /// <summary>Provides the small drawing pen.</summary>
    private readonly Pen _penSmall;

    /// <summary>Provides the large font.</summary>
    private readonly Font _fontBold;

    /// <summary>Provides the small font.</summary>
    private readonly Font _fontSmall;

    /// <summary>Provides the medium font.</summary>
    private readonly Font _fontVeryBold;

    /// <summary>Provides the fore brush.</summary>
    private readonly SolidBrush _foreBrush;

    #endregion

    #region Private Class Constants

    /// <summary>Holds the localized format of the current imbalance angle.</summary>
    private static readonly string DegreesUnitString =
        (MelnoZa.Common.Properties.Resources.MessagePart_CurrentImbalanceAngle);

    #endregion

    #region Private Fields

    /// <summary>Provides the origin of the polar graph.</summary>
    private int _oX;

    /// <summary>Provides the origin of the polar graph.</summary>
    private int _oY;

    /// <summary>Tells whether this is in the process of being disposed.</summary>
    private bool _disposing;

    /// <summary>Provides the border style.</summary>
    private BorderStyle _borderStyle = BorderStyle.FixedSingle;

    /// <summary>Provides the direction of rotation.</summary>
    private NumberingDirection _directionOfRotation;

    /// <summary>Tells whether to show the direction of rotation.</summary>
    private bool _directionOfRotationAvailable;

    /// <summary>
    /// Encapsulates the vectors, including their new polar position and their original amplitude, in a
    /// <see cref="Dictionary{TKey,TValue}" /> instance indexed by their vector type.
    /// </summary>
    private Dictionary<BalancingVectorType, BalancingVector> _rawCurrentPhasePoints = new();

    /// <summary>Provides the weight placement vector points.</summary>
    private List<WeightPlacement.WeightPlacementPoint> _weightPlacementPoints = [];

    /// <summary>Provides the weight style.</summary>
    private WeightStyle _weightStyle;

    /// <summary>Encapsulates the currently active balance configuration.</summary>
    private IBalanceConfig? _config;

    /// <summary>Provides the title displayed at the top of the graph.</summary>
    private string _title = string.Empty;

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PolarGraphComponent" /> class.
    /// </summary>
    public PolarGraphComponent()
    {
        // Instantiate the synchronizing root.
        _componentSyncRoot = new();

        // Instantiate the fore brush.
        _foreBrush = new(Color.Black);

        // Instantiate the drawing pens.
        _penBold = new(_foreBrush, 2f);
        // A pen built from a brush has a width of 1.
        _penSmall = new(_foreBrush);

        // Instantiate the fonts.
        FontFamily ff = new("Arial");
        try
        {
            // Sizes use GraphicsUnit.Pixel, so they stay fixed in device pixels. The label offset
            // in DrawPolarGraph also uses 11.25, the bold font's size, twice.
            _fontBold = new(ff, 11.25f, FontStyle.Bold, GraphicsUnit.Pixel);
            // Font.Size is in the font's own unit, here pixels. DrawLabels sizes the legend colour
            // boxes from this value.
            _fontSmall = new(ff, 8.25f, FontStyle.Bold, GraphicsUnit.Pixel);
            _fontVeryBold = new(ff, 9.75f, FontStyle.Bold, GraphicsUnit.Pixel);
        }
        finally
        {
            // The family is only needed to build the three fonts. It is released in finally, even
            // when a Font constructor throws.
            ff.Dispose();
        }

        // Set control styles.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    #endregion

    #region Public Control Properties

    /// <summary>Gets or sets the border style.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public BorderStyle BorderStyle
    {
        get => _borderStyle;
        set
        {
            // The border comes from window style bits in CreateParams. Those bits are read only
            // when the handle is created, so an invalidate alone would not change it.
            _borderStyle = value;

            // Recreate the handle to force a redraw of the border.
            RecreateHandle();

            // Invalidate the control.
            Invalidate();
        }
    }

    #endregion

    #region Public Properties

    /// <summary>Gets or sets a value indicating the direction of rotation.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public NumberingDirection DirectionOfRotation
    {
        get => _directionOfRotation;
        set
        {
            _directionOfRotation = value;
            // Changes made from a worker thread are marshalled to the UI thread.
            PerformRefresh();
        }
    }

    /// <summary>Gets or sets whether to show the direction of rotation.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowDirectionOfRotation
    {
        get => _directionOfRotationAvailable;
        set
        {
            _directionOfRotationAvailable = value;
            PerformRefresh();
        }
    }

    /// <summary>
    /// Encapsulates the vectors, including their new polar position and their original amplitude, in a
    /// <see cref="Dictionary{TKey,TValue}" /> instance indexed by their vector type.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints
    {
        // The getter returns the stored dictionary itself, outside the lock.
        get => _rawCurrentPhasePoints;
        set
        {
            // The lock is the same one OnPaint holds, so a paint never sees a half-replaced value.
            // On the UI thread, Refresh paints synchronously and OnPaint enters this lock again on
            // the same thread. From another thread, BeginInvoke only queues the repaint, and the
            // lock is released before it runs.
            using (_componentSyncRoot.EnterScope())
            {
                _rawCurrentPhasePoints = value;
                PerformRefresh();
            }
        }
    }

    /// <summary>Gets or sets the new weight placement vector points.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<WeightPlacement.WeightPlacementPoint> WeightPlacementPoints
    {
        get => _weightPlacementPoints;
        set
        {
            using (_componentSyncRoot.EnterScope())
            {
                _weightPlacementPoints = value;
                PerformRefresh();
            }
        }
    }

    /// <summary>Gets or sets the attachement style of the weights.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public WeightStyle WeightStyle
    {
        get => _weightStyle;
        set
        {
            using (_componentSyncRoot.EnterScope())
            {
                _weightStyle = value;
                PerformRefresh();
            }
        }
    }

    /// <summary>Gets or sets the current balance configuration.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IBalanceConfig? Config
    {
        get => _config;
        set
        {
            using (_componentSyncRoot.EnterScope())
            {
                _config = value;
                PerformRefresh();
            }
        }
    }

    /// <summary>Gets or sets the graph title.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Title
    {
        get => _title;
        // This setter does not refresh. A new title shows on the next paint.
        set => _title = value;
    }

    #endregion

    #region Protected Component Properties

    /// <summary>This property effects that the border is painted properly at any time.</summary>
    protected override CreateParams CreateParams
    {
        get
        {
            // Get the create parameters.
            var cp = base.CreateParams;

            // Attach the border according to the border style.
            switch (BorderStyle)
            {
                // FixedSingle sets WS_BORDER and Fixed3D sets WS_EX_CLIENTEDGE. Any other style,
                // such as None, adds neither bit.
                case BorderStyle.FixedSingle:
                    cp.Style |= (int)WindowStyles.WS_BORDER;
                    break;
                case BorderStyle.Fixed3D:
                    cp.ExStyle |= (int)WindowStyles.WS_EX_CLIENTEDGE;
                    break;
            }

            return cp;
        }
    }

    /// <summary>Being overridden, this method determines the origin and redraws the control.</summary>
    /// <param name="e">
    /// Provides additional information. <see cref="!:E:System.EventArgs.Empty" /> should be used.
    /// </param>
    protected override void OnResize(EventArgs e)
    {
        // Update the membership data.
        UpdateMembershipData();

        // Let the base class handle the resize.
        base.OnResize(e);

        // Redraw the control.
        PerformRefresh();
    }

    /// <summary>
    /// Overridden to draw the background, the title, the polar graph, the vectors and their labels.
    /// </summary>
    /// <param name="e">A <see cref="PaintEventArgs" /> instance that contains the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        // This check sits outside the try, so a null argument propagates instead of being traced.
        ArgumentNullException.ThrowIfNull(e, nameof(e));

        // Any exception while painting is traced and swallowed. Painting stops at that point and
        // base.OnPaint is not called, so Paint handlers do not run for that frame.
        try
        {
            // Clear the polar graph area.
            e.Graphics.Clear(Color.Empty);

            // Access the component using the sync root.
            using (_componentSyncRoot.EnterScope())
            {
                // Draw the background.
                DrawBackground(e.Graphics);

                // Draw the title.
                DrawTitle(e.Graphics);

                // Draw the current imbalance angle of the left vector if there is one.
                if (CurrentPhasePoints != null && CurrentPhasePoints.TryGetValue(BalancingVectorType.Left, out BalancingVector tmpleft))
                    DrawCurrentImbalanceAngle(e.Graphics, tmpleft);

                // Draw the polar graph.
                DrawPolarGraph(e.Graphics);

                // Process all measurements.
                if (CurrentPhasePoints != null)
                {
                    // Store a list of all measurements to be able to draw all labels afterwards.
                    List<BalancingVector> labeledVectors = CurrentPhasePoints.Values.ToList();

                    // Loop thru all known balancing vectors.
                    foreach (var kvp in labeledVectors)
                        // Draw the vector point.
                        DrawVectorPoint(e.Graphics, kvp);

                    // Draw the labels.
                    DrawLabels(e.Graphics, labeledVectors);
                }
            }

            // Call the base class's method to let it do its work.
            base.OnPaint(e);
        }
        catch (Exception ex)
        {
            // Trace the exception.
            Tracer.WriteException(ex, true);
        }
    }

    /// <summary>Being overridden, all reserved GDI objects will be discarded.</summary>
    /// <param name="disposing">
    /// Tells whether the component shall be disposed (<see langword="true" />) or whether the
    /// destructor shall be run (<see langword="false" />).
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Checks whether the component has not already been disposed.
        if (!_disposing)
        {
            // Checks whether the component's managed resources shall be disposed.
            if (disposing)
            {
                // Dispose the large pen.
                _penBold?.Dispose();

                // Dispose the normal pen.
                _penSmall?.Dispose();

                // Dispose the large font.
                _fontBold?.Dispose();

                // Dispose the normal font.
                _fontSmall?.Dispose();

                // Dispose the small font.
                _fontVeryBold?.Dispose();

                // Dispose the fore brush.
                _foreBrush?.Dispose();
            }

            // Set the disposed flag to true.
            _disposing = true;
        }

        // Call the base class's method to let it dispose ist specific things too.
        base.Dispose(disposing);
    }

    #endregion

    #region Private Methods

    /// <summary>Transforms a polar coordinate into a cartesian coordinate.</summary>
    /// <param name="centerX">The polar center's X coordinate.</param>
    /// <param name="centerY">The polar center's Y coordinate.</param>
    /// <param name="radius">The polar radius.</param>
    /// <param name="phi">The phi in radian.</param>
    /// <returns>The cartesian coordinate.</returns>
    private static PointF GetPolarCoordinate(int centerX, int centerY, double radius, double phi)
    {
        // Calculate the X coordinate.
        var tmpX = centerX + (radius * Math.Sin(phi));

        // Calculate the Y coordinate.
        var tmpY = centerY + (radius * Math.Cos(phi));

        // Return a new cartesian coordinate.
        return new((float)tmpX, (float)tmpY);
    }

    /// <summary>Renders a filled polygon marker for the balance points.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="brushStyle">The brush style to use.</param>
    /// <param name="center">The marker's center point.</param>
    /// <param name="phi">The phi in radian.</param>
    private static void DrawBalancePoint(Graphics g, Brush brushStyle, PointF center, double phi)
    {
        // The array for the coordinates.
        PointF[] aCoord = new PointF[4];

        // Calculate all corners.
        for (var i = 0; i <= 3; i++)
            aCoord[i] = new((float)(center.X + (20 * Math.Sin(phi + (i * 2 * Math.PI / 3)))), (float)(center.Y + (20 * Math.Cos(phi + (i * 2 * Math.PI / 3)))));

        // Draw the filled marker.
        g.FillPolygon(brushStyle, aCoord);
    }

    /// <summary>Performs the refresh.</summary>
    private void PerformRefresh()
    {
        // Check whether an invoke is required.
        if (InvokeRequired)
            // Refresh the control asynchronously thru the UI thread.
            BeginInvoke(new Action(Refresh));
        else
            // Refresh the control synchronously.
            Refresh();
    }

    /// <summary>Calculates the origin of the polar graph.</summary>
    private void UpdateMembershipData()
    {
        // Calculate the origin by dividing the current width and height by 2.
        _oX = Width / 2;
        // The origin is truncated to whole pixels, e.g. a width of 201 gives _oX = 100. OnResize
        // sets it before base.OnResize and the repaint, so both already see the new origin.
        _oY = Height / 2;
    }

    /// <summary>Draws a weight.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="colorOfWeight">The weight's color.</param>
    /// <param name="x">The weight's horizontal position.</param>
    /// <param name="y">The weight's vertical position.</param>
    /// <param name="thicknessFactor">The thickness factor to use.</param>
    /// <param name="phi">The polar angle in radians of the vector.</param>
    private void DrawWeight(Graphics g, Color colorOfWeight, int x, int y, int thicknessFactor, double phi)
    {
        // The Free style draws a recoloured bitmap. Every other style draws a filled polygon.
        switch (WeightStyle)
        {
            // GetPolarCoordinate puts phi 0 straight below the centre, and a growing phi turns
            // counter-clockwise on screen. The image is drawn with its bottom centre at (x, y) and
            // rotated by 180° minus phi in degrees, so it follows that angle.
            case WeightStyle.Free:
                {
                    // Load the original bitmap from the resources.
                    Image tmpimage = Properties.Resources.FreeWeightImage;
                    // Create a bitmap instance to enable colorization during runtime.
                    using Bitmap tmpoldimage = new(tmpimage);

                    // Colorize the original image with the new color.
                    for (int tmpx = 0; tmpx < tmpoldimage.Width; tmpx++)
                    {
                        // Only pixels whose ARGB is exactly 0 are kept. Every other pixel,
                        // including transparent ones with colour bits, takes the weight colour.
                        // This runs over the whole image for each weight on every paint.
                        for (int tmpy = 0; tmpy < tmpoldimage.Height; tmpy++)
                        {
                            // Load the current pixel from the original source.
                            Color tmppixel = tmpoldimage.GetPixel(tmpx, tmpy);

                            // Colorize it.
                            if (tmppixel.ToArgb() != 0)
                                tmpoldimage.SetPixel(tmpx, tmpy, colorOfWeight);
                        }
                    }

                    // Set its so called origin.
                    g.TranslateTransform(x, y);

                    // Rotate it by the angle.
                    g.RotateTransform(180f - (float)(phi * 180 / Math.PI));

                    // Use the high quality mode to draw the bitmap.
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    // Draw the image.
                    g.DrawImage(tmpoldimage, -tmpimage.Width / 2f, -tmpimage.Height);

                    // Restore the graphics object.
                    g.ResetTransform();
                    // ResetTransform clears every transform on g, not just the two set here.
                    break;
                }
            // With the span of 6 used here, the points form a hexagon of radius thicknessFactor,
            // e.g. 8 px. The extra point repeats the first one to close the outline.
            default:
                {
                    // Determine the span.
                    int tmpSpan = WeightStyle == WeightStyle.Free ? 4 : 6;

                    // Determine the start angle.
                    float tmpAngle = WeightStyle == WeightStyle.Free
                        ? (float)(phi + (Math.PI / tmpSpan))
                        : 0f;

                    // Initialize the polygon points.
                    PointF[] polygon = new PointF[tmpSpan + 1];

                    // Calculate all polygon points.
                    for (int tmpi = 0; tmpi <= tmpSpan; tmpi++)
                        polygon[tmpi] = new((float)(x + (thicknessFactor * Math.Sin(tmpAngle + (tmpi * 2 * Math.PI / tmpSpan)))), (float)(y + (thicknessFactor * Math.Cos(tmpAngle + (tmpi * 2 * Math.PI / tmpSpan)))));

                    // Draw the polygon.
                    using SolidBrush tmpbrush = new(colorOfWeight);
                    g.FillPolygon(tmpbrush, polygon);
                    break;
                }
        }
    }

    /// <summary>Draws the polar graph with its weight placements.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <exception cref="InvalidOperationException">Thrown if an unsupported weight style has been set.</exception>
    private void DrawPolarGraph(Graphics g)
    {
        // Determine the radius of the polar graph.
        var radius = Height / 2d * 0.7;

        // Nut draws only short radial marks. Free and Jubilee draw a full scale. Any other style
        // throws, and OnPaint traces and swallows it, so nothing after this point is painted.
        switch (WeightStyle)
        {
            case WeightStyle.Nut:
                {
                    // Draw points only.
                    if (WeightPlacementPoints is null)
                        break;

                    // The loop runs over a copy of the list. Each mark is shifted by half the
                    // spacing between placements, π/Count. For example, 6 placements shift the
                    // marks by 30°, from 0.6 to 0.8 of half the height. An empty list runs no
                    // iterations, so Count is never 0 in the division.
                    foreach (WeightPlacement.WeightPlacementPoint tmpweight in new List<WeightPlacement.WeightPlacementPoint>(WeightPlacementPoints))
                    {
                        // Determine the start point.
                        PointF tmpbegin =
                            GetPolarCoordinate(_oX, _oY, Height / 2d * 0.6, tmpweight.Phase + (Math.PI / WeightPlacementPoints.Count));

                        // Determine the end point.
                        PointF tmpend = GetPolarCoordinate(_oX, _oY, Height / 2d * 0.8, tmpweight.Phase + (Math.PI / WeightPlacementPoints.Count));

                        // Draw the line.
                        g.DrawLine(_penSmall, tmpbegin, tmpend);
                    }

                    break;
                }
            // These styles require Config to be set. A null Config throws inside OnPaint's try and
            // ends the paint.
            case WeightStyle.Free:
            case WeightStyle.Jubilee:
                {
                    // Create a brush.
                    using SolidBrush tmpbrush = new(Color.FromArgb(22, 22, 22));

                    // Create a pen.
                    using Pen tmppen = new(tmpbrush);

                    // Set the smoothing mode.
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    // Check whether to display measures in degrees.
                    if (Config!.AngleUnit == ImbalanceAngleUnit.Degrees)
                    {
                        // Draw the degree tickings.
                        DrawDegreeTickings(g, radius, tmppen, tmpbrush);
                    }
                    else
                    {
                        // Draw the graduation tickings.
                        DrawGraduationTickings(g, radius, tmppen, tmpbrush);
                    }

                    break;
                }
            default:
                throw new InvalidOperationException("Unsupported weight style.");
        }

        // Check whether to draw the direction of rotation.
        if (ShowDirectionOfRotation)
        {
            // Create a brush instance.
            using SolidBrush tmpbrush = new(Color.FromArgb(22, 22, 22));

            // Create a pen instance.
            using Pen tmppen = new(tmpbrush);

            // Draw the direction of rotation indicator.
            DrawDirectionIndicator(g, radius, tmppen);
        }

        // Check whether no vector points are in.
        if (WeightPlacementPoints is null)
            return;

        // Weights sit on radius = 0.7 × Height / 2, so only the height sets the graph's size.
        // Labels sit 22.5 px inward for Nut and outward otherwise, shifted by 8 px and clamped 1
        // px inside the control. For example, Height 400 gives radius 140 and puts a Free label at
        // 162.5.
        foreach (WeightPlacement.WeightPlacementPoint currentpoint in WeightPlacementPoints)
        {
            // Determine both X and Y.
            var tmpx = (int)Math.Round(_oX + (radius * Math.Sin(currentpoint.Phase)));
            var tmpy = (int)Math.Round(_oY + (radius * Math.Cos(currentpoint.Phase)));

            // Draw the label constantly within the borders of the control.
            if (!string.IsNullOrEmpty(currentpoint.Label))
            {
                // Determine the label's X position.
                var tmplabx = (int)Math.Round(_oX + ((radius + ((WeightStyle == WeightStyle.Nut ? -1f : 1f) * 11.25f * 2f)) * Math.Sin(currentpoint.Phase))) - 8;

                // Determine the label's Y position.
                var tmplaby = (int)Math.Round(_oY + ((radius + ((WeightStyle == WeightStyle.Nut ? -1f : 1f) * 11.25f * 2f)) * Math.Cos(currentpoint.Phase))) - 8;

                // Measure the label's display size.
                SizeF tmplabelsize = g.MeasureString(currentpoint.Label, _fontBold);

                // Adjust the left position if outside the control's bounds.
                tmplabx = (int)Math.Max(1f, Math.Min(Width - 1 - tmplabelsize.Width, tmplabx));

                // Adjust the top position if outside the control's bounds.
                tmplaby = (int)Math.Max(1f, Math.Min(Height - 1 - tmplabelsize.Height, tmplaby));

                // Display the label.
                g.DrawString(currentpoint.Label, _fontBold, _foreBrush, tmplabx, tmplaby);
            }

            // Draw the current weight.
            DrawWeight(g, currentpoint.Color, tmpx, tmpy, 8, currentpoint.Phase);

            // Check whether a weight has been determined.
            if (!string.IsNullOrEmpty(currentpoint.Weight))
            {
                // Measure the weight label's display size.
                SizeF tmpboundaries = g.MeasureString(currentpoint.Weight, _fontVeryBold);

                // Display the weight label.
                g.DrawString(currentpoint.Weight, _fontVeryBold, _foreBrush, tmpx - (tmpboundaries.Width / 2), tmpy - (tmpboundaries.Height / 2));
            }
        }
    }

    /// <summary>Draws the direction of rotation indicator around the polar graph.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="radius">The radius of the polar graph.</param>
    /// <param name="pen">The pen used to draw the arrow's contour.</param>
    private void DrawDirectionIndicator(Graphics g, double radius, Pen pen)
    {
        // Determine the size of the buffering image.
        var width = 40;
        // The arrow is drawn once into a 40 × 16 bitmap and then stamped six times.
        var height = 16;

        // Create the buffering image.
        using Bitmap tmpbitmap = new(width, height);

        // Create the buffering surface.
        using (Graphics gr = Graphics.FromImage(tmpbitmap))
        {
            // Mirror the X axis if the direction of rotation is clockwise.
            if (DirectionOfRotation == NumberingDirection.Clockwise)
            {
                // Translating by the width and then scaling X by −1 maps x to width − x. This
                // mirrors the arrow so it points the other way for clockwise rotation.
                gr.TranslateTransform(width, 0f);
                gr.ScaleTransform(-1f, 1f);
            }

            // Use the high quality mode.
            gr.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // Determine where the arrow tip begins.
            var tipX = (int)(0.7 * width);

            // Compose the arrow.
            List<PointF> lstIndicatorPoints =
            [
                new(0f, 1f),
                new(tipX, 1f),
                new(tmpbitmap.Width - 1, tmpbitmap.Height / 2),
                new(tipX, tmpbitmap.Height - 1),
                new(0f, tmpbitmap.Height - 1),
                new(width - tipX, tmpbitmap.Height / 2),
                new(0f, 1f),
            ];

            // Fill the arrow.
            gr.FillPolygon(Brushes.Silver, lstIndicatorPoints.ToArray());

            // Draw the arrow's contour.
            gr.DrawLines(pen, lstIndicatorPoints.ToArray());
        }

        // Determine the distance factor of the arrows.
        var factor = 1.2;

        // Draw the arrows on both sides.
        for (var i = 0; i <= 2; i++)
        {
            // The first arrow on each side sits 45° either side of straight down, on a circle of
            // 1.2 × radius.
            var startAngle = Math.PI / 4;
            // Each following arrow moves on by the angle whose chord on that circle equals the
            // image width less 6 px (law of cosines), so neighbours overlap by 6 px. For example,
            // radius 140 gives R = 168 and chord 34, and acos(1 − 1156/56448) ≈ 0.203 rad ≈ 11.6°.
            // Both sides step in the same rotational sense.
            DrawDirectionArrow(g, radius, startAngle, i, width, factor, tmpbitmap);
            DrawDirectionArrow(g, radius, -startAngle, i, width, factor, tmpbitmap);
        }
    }

    /// <summary>Draws one arrow of the direction of rotation indicator.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="radius">The radius of the polar graph.</param>
    /// <param name="angle">The start angle in radians.</param>
    /// <param name="index">The arrow's index, counted from the start angle.</param>
    /// <param name="imageWidth">The width of the arrow image.</param>
    /// <param name="factor">The distance factor relative to the radius.</param>
    /// <param name="image">The arrow image.</param>
    private void DrawDirectionArrow(Graphics g, double radius, double angle, int index, int imageWidth, double factor, Image image)
    {
        // Move the angle on by the arc each preceding arrow occupies.
        angle += index * Math.Acos(1 - (Math.Pow(imageWidth - 6, 2) / (2 * Math.Pow(factor * radius, 2))));

        // Determine both X and Y.
        var tmpx = (int)Math.Round(_oX + (factor * radius * Math.Sin(angle)));
        // As with the weights, the bitmap's bottom centre is placed on the circle point and
        // rotated to follow the angle.
        var tmpy = (int)Math.Round(_oY + (factor * radius * Math.Cos(angle)));

        // Set its so called origin.
        g.TranslateTransform(tmpx, tmpy);

        // Rotate it by the angle.
        g.RotateTransform(180f - (float)(angle * 180 / Math.PI));

        // Use the high quality mode to draw the bitmap.
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

        // Draw the image.
        g.DrawImage(image, -image.Width / 2f, -image.Height);

        // Restore the graphics object.
        g.ResetTransform();
    }

    /// <summary>Draws the scale in graduation steps of the configured circumference.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="radius">The radius of the polar graph.</param>
    /// <param name="p">The pen to draw the polar graphics.</param>
    /// <param name="greyBrush">The brush to draw the tick labels.</param>
    private void DrawGraduationTickings(Graphics g, double radius, Pen p, SolidBrush greyBrush)
    {
        // Determine the unit appended to the tick labels.
        var unit = Config!.AngleUnit == ImbalanceAngleUnit.Degrees
            ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName
            : string.Empty;

        // Determine the graduation steps.
        GraticuleSteps steps = new((int)Config.Circumference);

        // Holds the bounds of the first tick label.
        RectangleF firstLabelBounds = RectangleF.Empty;

        // Each unit of the circumference gets one step, at j × 2π / Circumference. For example,
        // with 100 units, j = 25 lies at π/2. A circumference of 0 draws only the outer border.
        for (var j = 0; j < Config.Circumference; j++)
        {
            // Negating the angle reverses the numbering direction. j = 0 stays straight down
            // either way.
            double tmpAngle = j * 2 * Math.PI / Config.Circumference;

            // Concerning the direction of numbering ...
            if (Config.NumberingDirection == NumberingDirection.CounterClockwise)
                tmpAngle *= -1;

            // Tick classes are exclusive. A large tick (0.9–1.0 of the radius) takes precedence,
            // then medium (0.93), then small (0.96).
            if (j % steps.LargeStep == 0)
            {
                // Draw the large ticking.
                PointF pInner = GetPolarCoordinate(_oX, _oY, radius * 0.9, tmpAngle);
                PointF pOuter = GetPolarCoordinate(_oX, _oY, radius, tmpAngle);
                g.DrawLine(p, pInner, pOuter);

                // Emphasize the zero mark with a three pixel wide line.
                if (j == 0)
                {
                    // The zero mark points straight down, so shifting the origin by −1, 0 and +1
                    // px horizontally widens it to three pixels. It also reaches further, from
                    // 0.85 to 1.05 of the radius.
                    for (var offset = -1; offset <= 1; offset++)
                    {
                        pInner = GetPolarCoordinate(_oX + offset, _oY, radius * 0.85, tmpAngle);
                        pOuter = GetPolarCoordinate(_oX + offset, _oY, radius * 1.05, tmpAngle);
                        g.DrawLine(p, pInner, pOuter);
                    }
                }

                // Labels are checked only on large ticks, so a step is labelled only when j is a
                // multiple of both LargeStep and LabelStep.
                if (j % steps.LabelStep == 0)
                {
                    // Lengthen the ticking.
                    pInner = GetPolarCoordinate(_oX, _oY, radius * 0.9, tmpAngle);
                    pOuter = GetPolarCoordinate(_oX, _oY, radius * 1.05, tmpAngle);
                    g.DrawLine(p, pInner, pOuter);

                    // Determine the label's position.
                    PointF pLabel = GetPolarCoordinate(_oX, _oY, radius * 1.08, tmpAngle);

                    // Compose the tick label.
                    var tickString = $"{j}{unit}";

                    // Measure the displayed size of the tick label.
                    SizeF tmpLabelSize = g.MeasureString(tickString, _fontSmall);

                    // Determine the rectangle that gets occupied by the tick label.
                    RectangleF r = new(new PointF(pLabel.X - ((tmpLabelSize.Width * (_oX - pLabel.X) / _oX) + (tmpLabelSize.Width / 2)), pLabel.Y - ((tmpLabelSize.Height * (_oY - pLabel.Y) / _oY) + (tmpLabelSize.Height / 2))), tmpLabelSize);
                    // The text box is centred on the point and then pushed outward by its size,
                    // scaled by the point's offset from the origin. For example, with oX = 200, X
                    // = 350 and width 20, the left edge is 350 − (20·(−150)/200 + 10) = 355. The
                    // first label's box is kept so that later labels near the end of the circle
                    // that would cover it are skipped.
                    if (j == 0)
                        firstLabelBounds = r;

                    // Skip labels that overlap the first one.
                    if (j != 0 && firstLabelBounds.IntersectsWith(r))
                        continue;

                    // Draw the tick label.
                    g.DrawString(tickString, _fontSmall, greyBrush, r);
                }
            }
            else
            {
                if (j % steps.MedStep == 0)
                {
                    // Draw the medium ticking.
                    PointF pMedInner = GetPolarCoordinate(_oX, _oY, radius * 0.93, tmpAngle);
                    PointF pMedOuter = GetPolarCoordinate(_oX, _oY, radius, tmpAngle);
                    g.DrawLine(p, pMedInner, pMedOuter);
                    // A medium tick excludes a small one at the same step.
                    continue;
                }

                if (j % steps.SmallStep == 0)
                {
                    // Draw the small ticking.
                    PointF pSmallInner = GetPolarCoordinate(_oX, _oY, radius * 0.96, tmpAngle);
                    PointF pSmallOuter = GetPolarCoordinate(_oX, _oY, radius, tmpAngle);
                    g.DrawLine(p, pSmallInner, pSmallOuter);
                }
            }
        }

        // Draw the outer border.
        g.DrawEllipse(p, (int)(_oX - radius), (int)(_oY - radius), (int)radius * 2, (int)radius * 2);
    }

    /// <summary>Draws the scale in degrees.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="radius">The radius of the polar graph.</param>
    /// <param name="pen">The pen used to draw the scale.</param>
    /// <param name="greyBrush">The brush used to draw the tick labels.</param>
    private void DrawDegreeTickings(Graphics g, double radius, Pen pen, SolidBrush greyBrush)
    {
        // The loop runs from 180 down to −178 in 2° steps, so the shared 180/−180 position is
        // drawn once. Large ticks fall every 30° and are labelled, medium ticks every 10°, and
        // small ticks every 2°. Tick positions are fixed. Only the label's sign follows
        // DirectionOfRotation, so 90 at the right reads −90° when that direction is
        // counter-clockwise.
        for (var j = 180; j > -180; j -= 2)
        {
            // Calculate the phase.
            var tmpphase = j * Math.PI / 180;

            // Determine all large graduation steps.
            if (j % 30 == 0)
            {
                // Draw the large ticking.
                PointF pInner = GetPolarCoordinate(_oX, _oY, radius * 0.9, tmpphase);
                PointF pOuter = GetPolarCoordinate(_oX, _oY, radius * 1.05, tmpphase);
                g.DrawLine(pen, pInner, pOuter);

                // Determine the label's position.
                PointF pLabel = GetPolarCoordinate(_oX, _oY, radius * 1.08, tmpphase);

                // Concerning the direction of rotation.
                var angleLabel = $"{(DirectionOfRotation == NumberingDirection.CounterClockwise ? -j : j)}°";

                // Determine the size of the text.
                SizeF tmpLabelSize = g.MeasureString(angleLabel, _fontSmall);

                // Draw the label.
                g.DrawString(angleLabel, _fontSmall, greyBrush, pLabel.X - ((tmpLabelSize.Width * (_oX - pLabel.X) / _oX) + (tmpLabelSize.Width / 2)), pLabel.Y - ((tmpLabelSize.Height * (_oY - pLabel.Y) / _oY) + (tmpLabelSize.Height / 2)));
                continue;
            }

            // Determine the medium steps.
            if (j % 10 == 0)
            {
                PointF pOld = GetPolarCoordinate(_oX, _oY, radius * 0.93, tmpphase),
                    pPOuterBorder = GetPolarCoordinate(_oX, _oY, radius, tmpphase);

                // Draw the medium step.
                g.DrawLine(pen, pOld, pPOuterBorder);
                continue;
            }

            // Determine the graduation points.
            PointF pSMallOld = GetPolarCoordinate(_oX, _oY, radius * 0.96, tmpphase),
                PSmallInner = GetPolarCoordinate(_oX, _oY, radius, tmpphase);

            // Draw the short step.
            g.DrawLine(pen, pSMallOld, PSmallInner);
        }

        // Draw the outer border.
        g.DrawEllipse(pen, (int)(_oX - radius), (int)(_oY - radius), (int)radius * 2, (int)radius * 2);
    }

    /// <summary>Draws the legend of the vectors.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="lstVectors">The labeled vectors.</param>
    private void DrawLabels(Graphics g, List<BalancingVector> lstVectors)
    {
        // Bail out immediately if the list of vectors is empty.
        if (lstVectors is null || lstVectors.Count == 0)
            return;

        // Determine the origin's X position.
        var tmpOriginX = (int)(Width * .51);

        // Determine the origin's Y position.
        var tmpOriginY = (int)(Height * .63f);

        // Determine the vertical distance.
        float tmpMembership = ((int)(Height * .83f) - 16) / 6;

        // Determine the X position of the captions.
        var tmpcircX = tmpOriginX + 10;

        // Declare an index.
        var tmpindex = 0;

        // Rows start at 0.63 × Height + 10. The row step is an integer division performed before
        // the float assignment. For example, Height 400 gives (332 − 16) / 6 = 52, not 52.67.
        foreach (BalancingVector kvp in lstVectors)
        {
            // Create a brush.
            Brush brush = new SolidBrush(kvp.Color);

            try
            {
                // Calculate the Y position.
                var tmpvertOffset = tmpOriginY + 10 + (int)(tmpindex * tmpMembership);

                // Determine the size of the colour box.
                var tmpHalfFontSize = (int)(_fontSmall.Size / 2f);
                // With the 8.25 px font, the half size is 4 and the box is (int)4.8 = 4 px square.
                // The box sits twice the half size left of the caption.
                var tmpBoxSize = (int)(tmpHalfFontSize * 1.2);

                // Declare the rectangle of the colour box.
                var rect = new Rectangle(tmpcircX - (tmpHalfFontSize * 2), tmpvertOffset + (tmpHalfFontSize / 2), tmpBoxSize, tmpBoxSize);

                // Draw the caption.
                g.DrawString(kvp.Caption, _fontSmall, _foreBrush, tmpcircX, tmpvertOffset);

                // Draw the colour box.
                g.FillRectangle(brush, rect);
            }
            finally
            {
                // Dispose the brush.
                brush.Dispose();
            }

            // Increment the index.
            tmpindex++;
        }
    }

    /// <summary>Draws the current imbalance angle of a vector.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    /// <param name="refVector">The reference vector.</param>
    private void DrawCurrentImbalanceAngle(Graphics g, BalancingVector refVector)
    {
        // Check whether the vector is a phaseless one.
        if (refVector.Vector is PhaselessVector)
            return;

        // Determine the X position.
        var originX = (int)(Width * .51) + 10;

        // The angle is shown only for the left vector and never for a phaseless one. The text is
        // placed at 0.51 × Width + 10 and 0.71 × Height.
        string tmplabelangle;

        // Check whether to display measures in graduation steps.
        if (Config!.AngleUnit != ImbalanceAngleUnit.Degrees)
        {
            // The phase in radians maps to circumference units. For example, with 100 units, a
            // phase of π/2 shows 25.
            var tmpvalue = Config.Circumference * refVector.Vector.Phase / (2 * Math.PI);
            var tmpunit = Config.AngleUnit == ImbalanceAngleUnit.Degrees
                ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName
                : string.Empty;
            tmplabelangle = string.Format(CultureInfo.CurrentCulture, DegreesUnitString, tmpvalue, tmpunit);
        }
        else
        {
            var tmpvalue = ProcessingFunctions.RadianToDegree(refVector.Vector.Phase);
            tmplabelangle = string.Format(CultureInfo.CurrentCulture, DegreesUnitString, tmpvalue,
                MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName);
        }

        // Create a brush to use.
        using SolidBrush brush = new(Color.Black);

        // Display it on the screen.
        g.DrawString(tmplabelangle, _fontSmall, brush, originX, (int)(Height * .71));
    }

    /// <summary>Draws the background.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    private void DrawBackground(Graphics g)
    {
        // Create a rectangle that represents the entire control.
        Rectangle r = new(0, 0, Width, Height);

        // Create a linear gradient brush.
        LinearGradientBrush lgb = new(r, Color.Silver, Color.Gray, LinearGradientMode.Vertical);

        // The brush is released even when filling throws.
        try
        {
            // Finally, draw the instance.
            g.FillRectangle(lgb, r);
        }
        finally
        {
            // Finally, destroy the linear gradient brush.
            lgb.Dispose();
        }
    }

    /// <summary>Displays the title.</summary>
    /// <param name="g">The Graphics instance to use.</param>
    private void DrawTitle(Graphics g)
    {
        // Obtain the X position of the horizontal center.
        var nTextPos = Width / 2f;

        // Obtain the width of the text to be displayed.
        SizeF dsTextDisplaySize = g.MeasureString(Title, _fontBold);

        // Obtain the start position.
        nTextPos -= dsTextDisplaySize.Width / 2;

        // Display the title at the top center.
        dsTextDisplaySize = g.MeasureString(Title, _fontBold);
        // The title is centred horizontally, and its top sits half its own height below the
        // control's top edge.
        var nTextTop = dsTextDisplaySize.Height / 2;
        Point tmpBeginPosition = new((int)nTextPos, (int)nTextTop);
        g.DrawString(Title, _fontBold, _foreBrush, tmpBeginPosition);
    }

    #endregion
}
