/*
 * Implements the graph's public operations: XML and binary persistence of user markers and the
 * frequency mask, printing, setting channel signals, frequency markers, zoom reset and building
 * the reference-waveform menu. User markers can come from XML or from the binary stream, and the
 * binary copy is used only when XML supplied none. Channel marker edits run inside the scope of
 * gqr. Setting data marks line points outdated and resets display ranges, and most visual changes
 * end with Invalidate to repaint.
 */
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Numerics;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
	public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
	{
		public void LoadFromXml(XmlNode parent)
		{
			// With no XML node, grg stays false so that LoadObject later takes the markers from
			// the binary stream instead.
			if (parent == null)
			{
				grg = false;
				return;
			}

			grh = parent.ReadWithXmlSerializer<UserDefinedMarkers>(nameof(grh));
			grg = true;
		}

		public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
		{
			// The markers go out with the current X range and display unit, then gtt receives the
			// same embed dictionary.
			LegacyMouseMoveMarker.Save(writer, gsv.gwk, new Axis(RangeX, XAxisDisplayUnit), grh, filesToEmbed);
			gtt(filesToEmbed);
		}

		public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
		{
			UserDefinedMarkers Result = LegacyMouseMoveMarker.Load(reader, gsv.gwk, new Axis(RangeX, XAxisDisplayUnit), appendedFileDataReader);

			// Markers already read from XML win, and the binary result is then read only to
			// advance the stream.
			if (!grg) grh = Result;

			LoadFrequencyMask(appendedFileDataReader);
		}

		public void LoadFrequencyMask(AppendedFileDataReader appendedFileDataReader)
		{
			// When gto returns false the existing mask is kept and nothing is read.
			if (!gto())
				return;

			// The old mask is dropped before lookup, so it stays cleared even if no embedded mask
			// data turns up.
			DiscardFrequencyMask();

			byte[] Bytes = appendedFileDataReader.GetEmbeddedFileData(FrequencyMask.MaskFileExtension, false).ToArray();

			if (Bytes != null)
			{
				using MemoryStream Stream = new MemoryStream(Bytes, false);

				FrequencyMask = NoiseVibrationHarshness.FrequencyMasks.FrequencyMask.Load(Stream);
			}
		}

		public void Reset()
		{
			gtq();
			Invalidate();
		}

		public void SetHorizontalSpacing(int count)
		{
			grk = count;
		}

		public void ResetUserMarkers()
		{
			guh();
			Invalidate();
		}

		public void ClearFrequencyMarkers(ScopeChannelIndex channelIndex)
		{
			// The scope on gqr is held for the whole method, so the channel lookup and the clear
			// happen together.
			using var _ = gqr.EnterScope();

			FftLineGraphChannel Channel = gqw[(int)channelIndex];

			// An unused channel slot is ignored rather than raising an error.
			if (Channel == null) return;
			Channel.RealTimeFrequencyMarkers.Clear();
		}

		public void UpdateFrequencyPoint(Vibration key, double frequency, string tag, Color color, UnitBase unit)
		{
			using var _ = gqr.EnterScope();

			// The point goes to the first channel present in gqw, not to a chosen index; frequency
			// is narrowed to float.
			FftLineGraphChannel Channel = gqw.FirstSparseValueOrDefault();

			if (Channel == null) return;

			Channel.RealTimeFrequencyMarkers.UpdateFrequencyPoint(key, (float)frequency, tag, color, unit);
		}

		public void DrawXAxisInformation(Graphics g, Color color, Font font)
		{
			Point[] XValuePositions = gtv();

			List<(Point Position, string Information)> XTextPositions = new(XValuePositions.Length);

			using SolidBrush Brush = new(color);

			float MaxWidth = 2F;
			string Information;
			float TextWidth, TextHeight;
			Point Position;

			for (int i = 0; i < XValuePositions.Length; i++)
			{
				Point Value = XValuePositions[i];

				try
				{
					Information = gvc((float)Value.X, RangeX);

					SizeF Size = g.MeasureString(Information, font);
					TextWidth  = Size.Width;
					// A fifth of the text height is used as the gap below the tick point, and each
					// label is centred on its X.
					TextHeight = Size.Height / 5F;

					Position = new Point((int)(Value.X - TextWidth / 2.0), (int)(Value.Y + TextHeight));

					MaxWidth = Math.Max(MaxWidth, TextWidth);

					XTextPositions.Add((Position, Information));
				}
				catch (Exception Ex)
				{
					// A label that fails to format or measure is logged and left out, and the
					// other labels are still drawn.
					Tracer.WriteExceptionAsInfo(Ex, true);
				}
			}

			// If the widest label does not fit the count across the width, only every fifth is
			// drawn: Width 400 and MaxWidth 50 give 8, so 12 labels draw indices 0, 5 and 10.
			int Modulo = Width / MaxWidth < XTextPositions.Count ? 5 : 1;

			for (int i = 0; i < XTextPositions.Count; i += Modulo)
			{
				var Entry = XTextPositions[i];

				g.DrawString(Entry.Information, font, Brush
							 , Entry.Position);
			}
		}

		public void ResetUserZoom()
		{
			gse = false;

			// Zeroing the rectangle and clearing gse drop any user zoom before guj(false) and the
			// repaint.
			gsf.Y     = gsf.Height = 0;
			gsf.X     = gsf.Width  = 0;

			guj(false);

			Cursor = Cursors.Default;

			Invalidate();
		}

		public void Print(Graphics g, Rectangle area)
		{
			using var Bitmap = DumpScreen(CreateGraphics());

			g.DrawImage(Bitmap, area);
		}

		public Bitmap DumpScreen(Graphics g)
		{
			PaintControl(g);

			Bitmap Bitmap = new Bitmap(Width, Height);

			g.DrawImageUnscaled(Bitmap, 0, 0);

			Graphics.FromImage(Bitmap).Clear(SystemColors.Control);

			DrawToBitmap(Bitmap, new Rectangle(0, 0, Width, Height));

			return Bitmap;
		}

		public void SetData(SignalF data, ScopeChannelIndex channelIndex, SIUnitBase yAxisUnits)
		{
			gts(channelIndex);

			FftLineGraphChannel Channel = gqw[(int)channelIndex];

			// A read-only channel keeps its signal and units, and display ranges are then not
			// reset either.
			if (!Channel.ReadOnly)
			{
				Channel.Data = data;

				Channel.MarkSignalLinePointsAsOutdated();
				Channel.YAxisUnits = yAxisUnits;

				ResetDisplayRanges();
			}
		}

		public void SetData(SignalF data, ScopeChannelIndex channelIndex, UnitBase xAxisUnits, SIUnitBase yAxisUnits)
		{
			gts(channelIndex);

			// Unlike the other overload, this one skips the ReadOnly check, resets ranges before
			// assigning, and also sets the graph's X display unit.
			ResetDisplayRanges();

			var Channel = gqw[(int)channelIndex];

			Channel.Data          = data;
			Channel.YAxisUnits    = yAxisUnits;

			Channel.XAxisUnits    = xAxisUnits;
			XAxisDisplayUnit      = xAxisUnits;

			Channel.MarkSignalLinePointsAsOutdated();
		}

		public void ResetDisplayRanges()
		{
			gvo();
			gvn();
		}

		public void CreateBoundBoxMarker(double frequency, string marker, Vibration id)
		{
			// Only frequencies strictly below the top of the X range get a box, so one equal to
			// RangeX.High is dropped.
			if (RangeX.High > frequency)
			{
				gqy.Add(new MarkerBoundBox(frequency, marker, id));
			}
		}

		public ToolStripMenuItem CreateReferenceWaveformsMenuItem()
		{
			// Each call builds a new menu and stores it in gsk, replacing any earlier one.
			gsk = new ToolStripMenuItem(Resources.FFTLineGraph_ReferenceWaveforms)
					  {
						  AutoSize = true
					  };

			var Add = new ToolStripMenuItem(Resources.FFTLineGraph_Add)
					  {
						  AutoSize = true,
						  Enabled  = false
					  };
			var RemoveAll = new ToolStripMenuItem(Resources.FFTLineGraph_RemoveAll)
							{
								AutoSize = true,
								Enabled  = false
							};

			gsk.DropDownItems.Add(Add);
			gsk.DropDownItems.Add(RemoveAll);

			gsk.DropDown.AutoSize = true;

			// Both items start disabled, and only Remove All is given a click handler here.
			RemoveAll.Click += gwg;

			return gsk;
		}
	}
}
