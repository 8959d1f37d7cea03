/*
 * Wraps a single FftLineGraph as a results panel and forwards nearly every member to it. The base
 * class's axis and page range properties map onto the graph's own ranges, and most range setters
 * then call UnzoomScreen. Each DisplayResults call pushes every allowed channel spectrum into the
 * graph. It then rebuilds the frequency markers from the first non-null result. SaveState writes a
 * version marker of 1 before the graph's data, and LoadState reads it back the same way.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;

using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

internal sealed partial class FftGraphPanel
	: ResultsControlBase
{
	public FftGraphPanel()
	{
		InitializeComponent();
	}

	public FftLineGraph GetGraph()
		=> fftLineGraph;

	public override string ReportTitle
		=> "Hz";
	public override string SectionName
		=> "g";


	/// <summary>
	/// X maps to the graph's CurrentAccelDisplayRange and Y to CurrentMicDisplayRange, and both
	/// setters call UnzoomScreen after storing the value.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public override RangeD XAxisRange
	{
		get
			=> GetGraph().CurrentAccelDisplayRange;
		set
		{
			GetGraph().CurrentAccelDisplayRange = value;
			GetGraph().UnzoomScreen();
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public override RangeD YAxisRange
	{
		get
			=> GetGraph().CurrentMicDisplayRange;
		set
		{
			GetGraph().CurrentMicDisplayRange = value;
			GetGraph().UnzoomScreen();
		}
	}

	/// <summary>
	/// Unlike the X and Y setters, this setter stores HorizontalRange without calling UnzoomScreen.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public override RangeD ZAxisRange
	{
		get
			=> GetGraph().HorizontalRange;
		set
			=> GetGraph().HorizontalRange = value;
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public override RangeD PageRange
	{
		get
			=> GetGraph().RangeX;
		set
		{
			// A null value falls back to the current ZAxisRange, which is the graph's
			// HorizontalRange. Display ranges are then reset before unzooming.
			GetGraph().RangeX = value ?? ZAxisRange;
			GetGraph().ResetDisplayRanges();
			GetGraph().UnzoomScreen();
		}
	}

	public override void Print(Graphics graphics, Rectangle rectangle)
	{
		GetGraph().Print(graphics, rectangle);
	}
	public ToolStripMenuItem GetReferenceWaveformsMenuItem()
		=> GetGraph().CreateReferenceWaveformsMenuItem();

	public ToolStripMenuItem GetFrequencyMaskMenuItem()
		=> GetGraph().CreateFrequencyMaskMenuItem();

	public void SaveState(BinaryWriter writer, Dictionary<string, byte[]> blobsByName)
	{
		const int version = 1;
		// The Int32 marker must precede the graph data, because LoadState reads it first to decide
		// whether to load anything.
		writer.Write(version);
		GetGraph().Save(writer, blobsByName);
	}


	public void LoadState(BinaryReader reader, AppendedFileDataReader blobReader)
	{
		long basePos = reader.BaseStream.Position;
		// On any marker other than 1 the stream is rewound to where it started, and nothing is
		// loaded.
		if (reader.ReadInt32() != 1)
		{
			reader.BaseStream.Position = basePos;
			return;
		}

		GetGraph().LoadObject(reader, blobReader);
	}

	public override void Reset2()
	{
		GetGraph().Reset();
		base.Reset2();
	}
	public override bool TryGetDisplayRange(out RangeD range)
	{
		// Each Try method reports success only when the graph returns a non-null range.
		range = GetGraph().GetMaxMinAccelRange();
		return range is not null;
	}
	public override bool TryGetScaledRange(out RangeD range)
	{
		range = GetGraph().GetMaxMinMicRange();
		return range is not null;
	}
	public override void Initialize()
	{
		GetGraph().ResetUserZoom();
	}
	public void CreateReferenceChannel2(ScopeChannelIndex channel, string name, double weight)
	{
		// Uses the first non-null result for this channel in the current display mode. With no
		// current results or no match, null is passed on to CreateReferenceChannel.
		var analyseResults = GetCurrentResults()?.FftResultsForCurrentDisplayMode;
		var result = analyseResults?.FirstOrDefault(r => (r is not null) && (r.ChannelIndex == channel));
		GetGraph().CreateReferenceChannel(result, name, weight, channel);
	}

	public void SaveXml2(System.Xml.XmlWriter writer)
		=> GetGraph().SaveXml(writer);

	public void LoadXml(System.Xml.XmlNode node)
		=> GetGraph().LoadFromXml(node);

	public void UpdateReferenceUnitBase(SIUnitBase frequencyUnitBase, SIUnitBase featureUnitBase)
		=> GetGraph().UpdateReferenceWaveformsUnitBase(frequencyUnitBase, featureUnitBase);
	#region VibrationAnalyserAllChannelResults - Case FFT

	protected override void DisplayResults(VibrationAnalyserAllChannelResults analyserResults)
	{
		if (analyserResults is null)
			return;

		// Copied to an array once, so it can be walked for spectra and then searched again for
		// markers.
		var fftResults = analyserResults.FftResultsForCurrentDisplayMode.ToArray();

		for (int i = 0; i < fftResults.Length; i++)
		{
			IVibrationAnalyserAllChannelResults fftResult = fftResults[i];
			// When UpdateAllowed is false no spectrum is pushed, but the markers below are still
			// cleared and redrawn.
			if (!GetGraph().UpdateAllowed || fftResult is null)
				continue;


			SignalF fft = fftResult.Spectrum;
			GetGraph().SetData(fft, fftResult.ChannelIndex, fftResult.FrequencyUnit, fftResult.UnitBase);
		}

		// Markers come only from the first non-null result. For example, results [null, channel 2,
		// channel 3] clear and redraw markers for channel 2 only, each drawn in black with channel
		// 2's frequency unit.
		var result = fftResults.FirstOrDefault(r => (r is not null));
		if (result is null)
			return;

		GetGraph().ClearFrequencyMarkers(result.ChannelIndex);
		SpectrumMarkerPoints[] markers = result.MarkerPoints;
		for (int w = 0; w < markers.Length; w++)
		{
			var m = markers[w];
			GetGraph().UpdateFrequencyPoint(m.Key, m.Frequency, m.TagId, Color.Black, result.FrequencyUnit);
		}
	}
	#endregion
}
