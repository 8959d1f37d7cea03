/*
 * Converts user-defined graph markers to and from a fixed binary layout of legacy cursor records,
 * where each record holds a pixel X position, a harmonic number, an active flag and an integer
 * handle rectangle. Save turns the two horizontal markers and the harmonic marker into records via
 * the private Create overloads and writes them in the order first harmonic, large, small,
 * remaining harmonics. Load reads in that same order and rebuilds a UserDefinedMarkers from the
 * pixel positions against the current graph area and x axis. Because positions are stored in
 * pixels, both calls need the same graph geometry for values to round-trip.
 */
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

[Obsolete("This class should only be used for backwards compatibility. Use Marker and HarmonicMarker instead.")]
public partial class LegacyMouseMoveMarker : ISavable, ILoadable
{
    private Rectangle handleArea;

    private int harmonic;

    private bool active;

    private Point point;

    private LegacyMouseMoveMarker()
    {
    }

    /// <summary>
    /// Stored and restored as-is, but Create sets it to 0 and nothing here reads it when rebuilding
    /// markers.
    /// </summary>
    public int Harmonic
    {
        get { return harmonic; }
        set { harmonic = value; }
    }

    public bool Active
    {
        get { return active; }
        set { active = value; }
    }

    public Point Point
    {
        get { return point; }
        protected set { point = value; }
    }

    /// <summary>
    /// Point is a struct, so changing X builds a new Point that keeps the current Y; on load Y
    /// stays at its default of zero.
    /// </summary>
    public int X
    {
        get { return Point.X; }
        set { Point = new Point(value, Point.Y); }
    }

    public static void Save(BinaryWriter writer, RectangleF graphArea, Axis xAxis, UserDefinedMarkers markers, Dictionary<string, byte[]> filesToEmbed)
    {
        // Only indices 0 and 1 are used, so HorizontalMarkers must hold at least two entries or
        // indexing throws.
        Marker largeMarker = markers.HorizontalMarkers[0];
        Marker smallMarker = markers.HorizontalMarkers[1];

        LegacyMouseMoveMarker large = Create(graphArea, xAxis, largeMarker);
        LegacyMouseMoveMarker small = Create(graphArea, xAxis, smallMarker);

        LegacyMouseMoveMarker[] harmonics = Create(graphArea, xAxis, markers.HarmonicMarker);

        // The first harmonic record goes before the two horizontal ones; Load depends on exactly
        // this order.
        harmonics[0].Save(writer, filesToEmbed);
        large.Save(writer, filesToEmbed);
        small.Save(writer, filesToEmbed);

        foreach (LegacyMouseMoveMarker harmonic in harmonics.Skip(1))
            harmonic.Save(writer, filesToEmbed);
    }

    public static UserDefinedMarkers Load(BinaryReader reader, RectangleF graphArea, Axis xAxis, AppendedFileDataReader appendedFileDataReader)
    {
        LegacyMouseMoveMarker Large = new LegacyMouseMoveMarker();
        // Twelve harmonic records are always read, so the stream must hold 14 records in all: 14 ×
        // 25 bytes = 350 bytes.
        LegacyMouseMoveMarker[] harmonics = new LegacyMouseMoveMarker[12];
        LegacyMouseMoveMarker Small;

        foreach (int i in Enumerable.Range(0, 12))
            harmonics[i] = new LegacyMouseMoveMarker();
        // Each record is 4 + 4 + 1 + 4 × 4 = 25 bytes, since BinaryWriter writes a bool as one
        // byte.
        harmonics[0].LoadObject(reader, appendedFileDataReader);

        Small = new LegacyMouseMoveMarker();
        Large.LoadObject(reader, appendedFileDataReader);
        Small.LoadObject(reader, appendedFileDataReader);

        foreach (LegacyMouseMoveMarker harmonic in harmonics.Skip(1))
            harmonic.LoadObject(reader, appendedFileDataReader);

        UserDefinedMarkers marker = new UserDefinedMarkers();
        // Only the first harmonic record drives the rebuilt harmonic marker; the other eleven are
        // read just to move the stream past them.
        marker.HarmonicMarker = CreateHarmonicMarker(graphArea, xAxis, harmonics[0]);
        marker.HorizontalMarkers = new[] { Create(graphArea, xAxis, Large), Create(graphArea, xAxis, Small) };
        // The legacy layout has no vertical markers, so two inactive vertical markers with value 1
        // are supplied.
        marker.VerticalMarkers = new Marker[] {
                                                  new Marker { Active = false, Orientation = Orientation.Vertical, Value = 1 },
                                                  new Marker { Active = false, Orientation = Orientation.Vertical, Value = 1 },
                                              };
        return marker;
    }

    /// <summary>
    /// Field order here must match LoadObject exactly, since there are no tags or lengths in the
    /// stream.
    /// </summary>
    public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
    {
        writer.Write(X);
        writer.Write(Harmonic);
        writer.Write(Active);
        writer.Write(handleArea.X);
        writer.Write(handleArea.Y);
        writer.Write(handleArea.Width);
        writer.Write(handleArea.Height);
    }

    public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
    {
        X = reader.ReadInt32();
        Harmonic = reader.ReadInt32();
        Active = reader.ReadBoolean();
        handleArea.X = reader.ReadInt32();
        handleArea.Y = reader.ReadInt32();
        handleArea.Width = reader.ReadInt32();
        handleArea.Height = reader.ReadInt32();
    }

    /// <summary>
    /// Maps the marker's value, converted to the axis units, from the axis range onto the graph
    /// area's x range, then rounds it to a whole pixel.
    /// </summary>
    private static LegacyMouseMoveMarker Create(RectangleF graphArea, Axis xAxis, Marker marker)
    {
        RectangleF? r = new MarkerHandle { Marker = marker }.HandleArea(xAxis, graphArea);
        // A marker with no handle area gets an empty rectangle rather than null.
        RectangleF rNonNull = r ?? new RectangleF();

        LegacyMouseMoveMarker cursor = new LegacyMouseMoveMarker
        {
            X = (int)Math.Round(xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Units))),
            Harmonic = 0,
            Active = marker.Active,
            handleArea = new Rectangle((int)Math.Round(rNonNull.X),
                                       (int)Math.Round(rNonNull.Y),
                                       (int)Math.Round(rNonNull.Width),
                                       (int)Math.Round(rNonNull.Height)),
        };
        return cursor;
    }

    private static Marker Create(RectangleF graphArea, Axis xAxis, LegacyMouseMoveMarker cursor)
    {
        Marker marker = new Marker { Active = cursor.Active, Orientation = Orientation.Horizontal };
        // Passing a null y axis is fine here because a horizontal marker only uses the x axis;
        // MoveTo may clear Active again if the pixel lands on an axis end.
        marker.MoveTo(cursor.Point.ToPointF(), graphArea, xAxis, null);
        return marker;
    }

    private static HarmonicMarker CreateHarmonicMarker(RectangleF graphArea, Axis xAxis, LegacyMouseMoveMarker cursor)
    {
        HarmonicMarker harmonicMarker = new HarmonicMarker {
            Active = cursor.Active,
            Orientation = Orientation.Horizontal,
            DisplayHarmonics = 12
        };
        harmonicMarker.MoveTo(cursor.Point, graphArea, xAxis, null);
        return harmonicMarker;
    }
}
