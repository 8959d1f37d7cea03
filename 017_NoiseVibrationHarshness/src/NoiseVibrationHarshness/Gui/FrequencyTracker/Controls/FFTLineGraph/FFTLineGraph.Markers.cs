/*
 * Converts chart markers to and from a fixed binary record layout so project files in the legacy
 * marker format can still be read and written, and models the markers and their bounding boxes.
 * Save flattens the first two horizontal markers and the harmonic marker into legacy records and
 * writes them in one set order. Load reads that same order back and rebuilds a UserDefinedMarkers
 * object with two horizontal markers, a harmonic marker and two inactive vertical markers. Marker
 * keeps its value in base units (Hz, dB SPL at 1 kHz, g, or order) and converts it to an axis unit
 * when asked. MoveTo turns a pixel position in the graph area into that stored value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Units;
using Orientation = System.Windows.Forms.Orientation;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

/// <summary>We need to support legacy mouse move markers to load them of project files which were not converted yet</summary>
[Obsolete("This class should only be used for backwards compatibility. Use Marker and HarmonicMarker instead.")]
public partial class LegacyMouseMoveMarker : ISavable, ILoadable
{
	/// <summary>
	/// Stored and restored by Save and LoadObject, but the conversion back to Marker ignores it.
	/// </summary>
	private Rectangle handleArea;
	/// <summary>
	/// ToLegacyMarker always sets this to 0.
	/// </summary>
	private int harmonic;
	private bool active;
	private Point point;

	private LegacyMouseMoveMarker()
	{
	}

	public int Harmonic
	{
		get
		{
			return this.harmonic;
		}
		set
		{
			this.harmonic = value;
		}
	}

	public bool Active
	{
		get
		{
			return this.active;
		}
		set
		{
			this.active = value;
		}
	}

	public Point Point
	{
		get
		{
			return this.point;
		}
		protected set
		{
			this.point = value;
		}
	}

	public int X
	{
		get
		{
			return this.Point.X;
		}
		set
		{
			// Rebuilds the whole Point and keeps Y. For markers created in this file Y is never
			// set, so it stays 0.
			this.Point = new Point(value, this.Point.Y);
		}
	}

	public static void Save(BinaryWriter writer, RectangleF graphArea, Axis xAxis, UserDefinedMarkers markers, Dictionary<string, byte[]> filesToEmbed)
	{
		LegacyMouseMoveMarker legacyMouseMoveMarker;
		LegacyMouseMoveMarker legacyMouseMoveMarker2;
		// Needs at least two horizontal markers. Any further entries are not written in this
		// format.
		Marker a = markers.HorizontalMarkers[0];
		Marker b = markers.HorizontalMarkers[1];

		legacyMouseMoveMarker = ToLegacyMarker(graphArea, xAxis, a);

		legacyMouseMoveMarker2 = ToLegacyMarker(graphArea, xAxis, b);

		IEnumerable<LegacyMouseMoveMarker> legacy = ToLegacyMarkers(graphArea, xAxis, markers.HarmonicMarker);
		// The first harmonic record comes before the two horizontal records. First() throws if
		// ToLegacyMarkers yields nothing.
		legacy.First().Save(writer, filesToEmbed);
		legacyMouseMoveMarker.Save(writer, filesToEmbed);
		legacyMouseMoveMarker2.Save(writer, filesToEmbed);
		foreach (LegacyMouseMoveMarker item in legacy.Skip(1))
		{
			item.Save(writer, filesToEmbed);
		}
	}

	public static UserDefinedMarkers Load(BinaryReader reader, RectangleF graphArea, Axis xAxis, AppendedFileDataReader appendedFileDataReader)
	{
		LegacyMouseMoveMarker legacyMouseMoveMarker = new LegacyMouseMoveMarker();
		LegacyMouseMoveMarker legacyMouseMoveMarker2 = new LegacyMouseMoveMarker();
		// Load expects exactly twelve harmonic records, so the sequence Save writes must have the
		// same count for the file to parse.
		LegacyMouseMoveMarker[] array = new LegacyMouseMoveMarker[12];
		foreach (int item in Enumerable.Range(0, 12))
		{
			array[item] = new LegacyMouseMoveMarker();
		}
		// Reads in the same interleaved order Save writes: harmonic 0, the two horizontal markers,
		// then the rest of the harmonics.
		array[0].LoadObject(reader, appendedFileDataReader);
		legacyMouseMoveMarker.LoadObject(reader, appendedFileDataReader);
		legacyMouseMoveMarker2.LoadObject(reader, appendedFileDataReader);
		foreach (LegacyMouseMoveMarker item2 in array.Skip(1))
		{
			item2.LoadObject(reader, appendedFileDataReader);
		}
		UserDefinedMarkers userDefinedMarkers = new UserDefinedMarkers();
		// Keeps the five-slot layout. Only the first two slots are filled and the other three stay
		// null.
		userDefinedMarkers.HorizontalMarkers = new Marker[5]
		{
			ToMarker(graphArea, xAxis, legacyMouseMoveMarker),
			ToMarker(graphArea, xAxis, legacyMouseMoveMarker2),
			null,
			null,
			null
		};

		// Only record 0 becomes the harmonic marker. Records 1 to 11 are read just to move the
		// stream past them.
		userDefinedMarkers.HarmonicMarker = ToHarmonicMarker(graphArea, xAxis, array[0]);
		// The legacy format holds no vertical markers, so two inactive defaults at value 1.0 are
		// created.
		userDefinedMarkers.VerticalMarkers = new Marker[5]
		{
			new Marker
			{
				Active = false,
				Orientation = Orientation.Vertical,
				Value = 1.0
			},
			new Marker
			{
				Active = false,
				Orientation = Orientation.Vertical,
				Value = 1.0
			},
			null,
			null,
			null
		};
		return userDefinedMarkers;
	}

	public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
	{
		// Each record is int X, int harmonic, bool active, then four ints for the handle
		// rectangle. With BinaryWriter that is 4+4+1+16 = 25 bytes.
		writer.Write(this.X);
		writer.Write(this.Harmonic);
		writer.Write(this.Active);
		writer.Write(this.handleArea.X);
		writer.Write(this.handleArea.Y);
		writer.Write(this.handleArea.Width);
		writer.Write(this.handleArea.Height);
	}

	public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
	{
		// Must read fields in exactly the order Save writes them, or every later record is
		// misaligned.
		this.X = reader.ReadInt32();
		this.Harmonic = reader.ReadInt32();
		this.Active = reader.ReadBoolean();
		this.handleArea.X = reader.ReadInt32();
		this.handleArea.Y = reader.ReadInt32();
		this.handleArea.Width = reader.ReadInt32();
		this.handleArea.Height = reader.ReadInt32();
	}

	/// <summary>Converts a <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.Marker" /> to a legacy <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.LegacyMouseMoveMarker" /></summary>
	private static LegacyMouseMoveMarker ToLegacyMarker(RectangleF a, Axis b, Marker c)
	{
		// HandleArea can return null. In that case a zero rectangle is stored instead.
		RectangleF? value = new MarkerHandle
		{
			Marker = c
		}.HandleArea(b, a);
		RectangleF value2 = value.GetValueOrDefault();
		if (!value.HasValue)
		{
			value2 = new RectangleF(0f, 0f, 0f, 0f);
		}
		// X is the marker's value in axis units, mapped from the axis range onto the graph area's
		// X pixel range and rounded to an int.
		return new LegacyMouseMoveMarker
		{
			X = (int)Math.Round(b.Range.MappingToRange(a.XAxisRange().ToRangeD()).Invoke(c.ValueInUnits(b.Units))),
			Harmonic = 0,
			Active = c.Active,
			handleArea = new Rectangle((int)Math.Round(value2.X), (int)Math.Round(value2.Y), (int)Math.Round(value2.Width), (int)Math.Round(value2.Height))
		};
	}

	/// <summary>Converts a legacy <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.LegacyMouseMoveMarker" /> to a <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.Marker" /></summary>
	private static Marker ToMarker(RectangleF a, Axis b, LegacyMouseMoveMarker c)
	{
		// Legacy horizontal markers always become horizontal markers. A null yAxis is fine because
		// MoveTo's horizontal branch never reads it.
		Marker marker = new Marker
		{
			Active = c.Active,
			Orientation = Orientation.Horizontal
		};
		// MoveTo recomputes Active from the position, which replaces the Active value copied from
		// the record above.
		marker.MoveTo(c.Point.ToPointF(), a, b, null);
		return marker;
	}

	/// <summary>Converts a legacy <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.LegacyMouseMoveMarker" /> to a <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.HarmonicMarker" /></summary>
	private static HarmonicMarker ToHarmonicMarker(RectangleF a, Axis b, LegacyMouseMoveMarker c)
	{
		// Twelve displayed harmonics matches the twelve harmonic records that Load reads.
		HarmonicMarker harmonicMarker = new HarmonicMarker
		{
			Active = c.Active,
			Orientation = Orientation.Horizontal,
			DisplayHarmonics = 12
		};
		harmonicMarker.MoveTo(c.Point, a, b, null);
		return harmonicMarker;
	}
}
/// <summary>A marker can be displayed either on a vertical (<see cref="F:System.Windows.Forms.Orientation.Vertical" />) or horizontal line (<see cref="F:System.Windows.Forms.Orientation.Horizontal" />).</summary>
public class Marker
{
	private double value;
	private bool active;
	private Orientation orientation;
	private InactivePosition inactivePosition;

	public double Value
	{
		get
		{
			return this.value;
		}
		set
		{
			this.value = value;
		}
	}

	public bool Active
	{
		get
		{
			return this.active;
		}
		set
		{
			this.active = value;
		}
	}

	public Orientation Orientation
	{
		get
		{
			return this.orientation;
		}
		set
		{
			this.orientation = value;
		}
	}

	public InactivePosition InactivePosition
	{
		get
		{
			return this.inactivePosition;
		}
		set
		{
			this.inactivePosition = value;
		}
	}

	/// <summary>
	/// Value is held in a base unit per quantity and converted to the requested unit. Order values
	/// pass through unchanged. Any other unit throws ArgumentException.
	/// </summary>
	public double ValueInUnits(UnitBase unit)
	{
		if (unit.IsFrequency())
		{
			return unit.ConvertFromHz(Value);
		}
		if (unit.IsSoundPressure())
		{
			return unit.ConvertFromDecibelSplAt1KHz(Value);
		}
		if (unit.IsAcceleration())
		{
			return unit.ConvertFromAccelerationInG(Value);
		}
		if (unit.IsOrder())
		{
			return Value;
		}
		throw new ArgumentException("The unit " + unit.Symbol + " is not supported on axes for Markers.", "Unit");
	}

	public bool IsOnAxis(Axis axis)
	{
		return axis.Range.Includes(this.ValueInUnits(axis.Units));
	}

	public bool IsActiveOnAxis(Axis axis)
	{
		// Returns before any conversion, so an inactive marker never throws for an unsupported
		// unit.
		if (!this.Active)
		{
			return false;
		}
		return this.IsOnAxis(axis);
	}

	public double DisplayValueOnAxis(Axis axis)
	{
		// An active marker shows its value limited to the axis range. An inactive marker is parked
		// at the High or Low end, depending on InactivePosition.
		return this.Active ? axis.Range.Limit(this.ValueInUnits(axis.Units)) : ((this.InactivePosition == InactivePosition.Max) ? axis.Range.High : axis.Range.Low);
	}

	public void MoveTo(PointF p, RectangleF graphArea, Axis xAxis, Axis yAxis)
	{
		if (this.Orientation == Orientation.Horizontal)
		{
			RangeD range = xAxis.Range;
			UnitBase units = xAxis.Units;
			// Maps the pixel X from the graph area's X range to the axis range, then limits it to
			// that range before storing it.
			double num = range.Limit(graphArea.XAxisRange().ToRangeD().MappingToRange(range).Invoke(p.X));
			this.SetValueInUnits(units, num);
			// A value sitting exactly on either end counts as dropped off the axis. On a 0–100
			// axis, 100 gives Active false and InactivePosition Max, 0 gives false and Min, and 40
			// stays active with Min.
			this.Active = !num.Equals(range.Low) && !num.Equals(range.High);
			// If Low equals High, both tests match and this branch picks Max.
			this.InactivePosition = num.Equals(range.High) ? InactivePosition.Max : InactivePosition.Min;
		}
		else
		{
			RangeD range2 = yAxis.Range;
			UnitBase units2 = yAxis.Units;
			// Y uses the reverse mapping from the graph area's Y range, unlike the X branch.
			double num2 = range2.Limit(graphArea.YAxisRange().ToRangeD().MappingToReverseRange(range2).Invoke(p.Y));
			this.SetValueInUnits(units2, num2);
			this.Active = !num2.Equals(range2.Low) && !num2.Equals(range2.High);
			// The tie rule is the mirror of the horizontal branch: when Low equals High, Min wins
			// here.
			this.InactivePosition = num2.Equals(range2.Low) ? InactivePosition.Min : InactivePosition.Max;
		}
	}

	/// <summary>
	/// The inverse of ValueInUnits. It converts an axis-unit value into the base unit kept in Value
	/// and throws for the same unsupported units.
	/// </summary>
	private void SetValueInUnits(UnitBase a, double b)
	{
		if (a.IsFrequency())
		{
			this.Value = a.ConvertToHz(b);
		}
		else if (a.IsSoundPressure())
		{
			this.Value = a.ConvertToDecibelSplAt1KHz(b);
		}
		else if (a.IsAcceleration())
		{
			this.Value = a.ConvertToAccelerationInG(b);
		}
		else
		{
			if (!a.IsOrder())
			{
				throw new ArgumentException("The unit " + a.Symbol + " is not supported on axes for Markers.", "Unit");
			}
			this.Value = b;
		}
	}
}
/// <summary>This class represents the bounding box around a marker of a <see cref="T:NoiseVibrationHarshness.Vibrations.Vibration" />.</summary>
public class MarkerBoundBox
{
	/// <summary>
	/// Set once in the constructor. Only Rect can change afterwards.
	/// </summary>
	private readonly double frequency;
	private readonly string marker;
	private Rectangle rect;
	private readonly Vibration id;

	/// <summary>Initializes a new instance of the <see cref="T:NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.MarkerBoundBox" /> class.</summary>
	/// <param name="frequency">The centre frequency of the marker.</param>
	/// <param name="marker">The name of the marker.</param>
	/// <param name="id">The vibration.</param>
	public MarkerBoundBox(double frequency, string marker, Vibration id)
	{
		this.frequency = frequency;
		this.marker = marker;
		this.id = id;
	}

	/// <summary>Gets the center frequency.</summary>
	/// <value>The marker center frequency.</value>
	public double CentralFrequency
	{
		get
		{
			return this.frequency;
		}
	}

	/// <summary>Gets the marker name.</summary>
	/// <value>Name of the marker.</value>
	public string Marker
	{
		get
		{
			return this.marker;
		}
	}

	/// <summary>Gets or sets the Canvas rectangle boundary.</summary>
	/// <value>The rectangle.</value>
	public Rectangle Rect
	{
		get
		{
			return this.rect;
		}
		set
		{
			this.rect = value;
		}
	}

	public Vibration Id
	{
		get
		{
			return this.id;
		}
	}
}
