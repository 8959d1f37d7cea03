/*
 * Helpers for the FFT line graph control: axis label formatting, channel lookup, zooming, zoom
 * button painting, frequency mask import and painting, channel menu upkeep and swapping channels
 * to new Y units. Most of them read or change the shared sparse channels collection and the
 * current RangeX. Any change to channels or range is followed by invalidating the signal draw
 * cache and then calling Invalidate, so the next paint redraws from fresh data. channelStates
 * pairs each channel with its scaling object, and ReplaceChannelsWithUnits keeps that map, the
 * menu button tags and the channel slots in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.FrequencyMasks.Exceptions;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Windows.Forms;
using Velbebex.Windows.Forms.Cursors;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
	private string FormatAxisLabel(int pixel, RangeD range)
	{
		// Maps the pixel to an X value, then rounds to 5 decimals with banker's rounding, so
		// 123.4567891 becomes 123.45679 before unit formatting.
		var value = XPixelToValue(pixel, range);
		value = Math.Round(value, 5, MidpointRounding.ToEven);
		return NumericFormatter.FormatValue(XAxisDisplayUnit.Create(value));
	}

	private FftLineGraphChannel? FindFirstVisibleChannel()
	{
		return channels.SparseValuesWhere(IsChannelDisplayed).FirstOrDefault();
	}

	private FftLineGraphChannel? FindFirstActiveChannel()
	{
		// Picks the first channel drawn with a solid line that is also ReadOnly;
		// FindMatchingChannel below takes the first solid one that is not ReadOnly.
		return channels.SparseValuesWhere(
				(n) => n.GraphLineStyle.DashStyle == System.Drawing.Drawing2D.DashStyle.Solid).FirstOrDefault(n => n.ReadOnly);
	}

	private FftLineGraphChannel? FindMatchingChannel()
	{
		return channels.SparseValuesWhere(
				(n) => n.GraphLineStyle.DashStyle == System.Drawing.Drawing2D.DashStyle.Solid).FirstOrDefault(n => !n.ReadOnly);
	}


	private void RebuildLabelFont()
	{
		// The old font is disposed before the field is replaced, so each rebuild releases the
		// previous GDI font.
		AxisLabelFont.Dispose();
		using var family = new FontFamily("Microsoft Sans Serif");
		// Pixel size depends on control width: 10 px below 400 wide, otherwise 12 px.
		var size = Width < 400 ? 10 : 12;
		AxisLabelFont = new Font(family, size, FontStyle.Bold, GraphicsUnit.Pixel);
	}

	private RangeD GetMaxChannelRange()
	{
		// Takes the largest channel range by the shared comparer, and falls back to new RangeD(1,
		// 0) when Max yields null.
		var range = channels.SparseSelect(x => x.Range).Max(RangeComparerFactory.GetInstance()) ?? new RangeD(1, 0);
		return range;
	}


	private void DrawZoomMarquee(Graphics graphics)
	{
		// Fill is drawn before the outline so the border stays visible on top of the translucent
		// area.
		graphics.FillRectangle(fillBrush, SharedDrawFunctions.TransformZoomRectangle(zoomRectangle));
		graphics.DrawRectangle(axisPen, SharedDrawFunctions.TransformZoomRectangle(zoomRectangle));
	}


	private void ZoomToSelection(Rectangle selection)
	{
		if (!AllowZooming) return;
		if (selection.Width <= 0 || selection.Height <= 0) return;

		var range = new RangeD(
				XPixelToValue(selection.X, RangeX),
				XPixelToValue(selection.X + selection.Width, RangeX));
		// The low end is clamped to at least 1, so a selection starting at 0.3 begins at 1.
		range.Low = range.Low > 1 ? range.Low : 1;

		// For a selection of 24..48, length 24 gives center 24/12 + 24 = 26; a too-short range is
		// then replaced by center ± minimumLength/12.
		var center = range.Length /
			12 +
			range.Low;
		var minimumLength = XAxisDisplayUnit.ConvertFromHz(0);
		var halfMinimum = minimumLength / 12;

		var minimumRange = new RangeD(center - halfMinimum, center + halfMinimum);
		if (range.Length != minimumRange.Length)
		{
			if (range.Length < minimumLength) range = minimumRange;
		}

		// The range in effect before this zoom is pushed, so the history holds it ahead of the
		// change below.
		RangeHistory.Push(new RangeD(RangeX));
		RangeX = range;
		IsZoomed = false;
		// Every channel's line points are marked outdated because they were computed for the old X
		// range.
		channels.ForEachSparseValue(x => x.MarkSignalLinePointsAsOutdated());
		// Invalidate ALL the cache
		InvalidateAllSignalDrawCache();
	}

	private void UpdateCursor()
	{
		if (IsZoomSelectionEnabled) Cursor.Current = VelbebexCursors.ZoomMarquee;
	}

	private void ApplyHorizontalRange()
	{
		if (HorizontalRange != null)
			RangeX = HorizontalRange;
	}

	private void PaintFrequencyMask(Graphics graphics)
	{
		if (FrequencyMask == null) return;

		var painter = new FrequencyMaskPainter(
				FrequencyMask,
				channels,
				XAxisDisplayUnit,
				RangeX.Low,
				RangeX.High);
		// The painter gets the visible low and high X values and draws only inside the plot area.
		painter.Paint(graphics, layout.plotArea);
	}

	private void OnChannelCollectionChanged()
	{
		ResetChannelDrawing();
	}

	private void OnChannelPropertyChanged()
	{
		ResetChannelDrawing();
	}

	private void ResetChannelDrawing()
	{
		// Reapplies the display range to each non-null channel before dropping cached drawings, so
		// the repaint uses the current range.
		channels.SparseValuesWithoutIndexes.WhereNotNull().ForEach(ApplyDisplayRange);
		InvalidateAllSignalDrawCache();
		Invalidate();
	}

	private void LayoutZoomButtons()
	{
		var top = (int)layout.outerBounds.Y;
		// Two 41 px squares sit at the top right with a 5 px margin; for Right = 500, zoom spans
		// 413..454 and unzoom 454..495.
		var left = (int)layout.outerBounds.Right - 41 * 2 - 5;
		ZoomArea = new Rectangle(left, top, 41, 41);
		UnzoomButtonArea = new Rectangle(left + 41, top, 41, 41);
	}

	private void DrawZoomButton(
			Graphics graphics, Rectangle area, bool pressed)
	{
		// A button is drawn only while hovered or pressed; holding any mouse button also shows the
		// pressed fill.
		if (!area.Contains(PointToClient(MousePosition)) && !pressed) return;
		pressed |= (int)MouseButtons > 0;
		using (Brush brush = new SolidBrush(pressed
				? Color.FromArgb(151, 255, 255)
				: Color.FromArgb(255, 255, 255)))
			graphics.FillRectangle(
					brush,
					area);

		graphics.DrawRectangle(
				SystemPens.Highlight,
				area);
	}

	private void PaintZoomButtons(
			Graphics graphics,
			Bitmap unzoomImage,
			Bitmap zoomImage)
	{
		// The unzoom button is never passed as pressed, so it is highlighted only through hover or
		// a held mouse button.
		DrawZoomButton(graphics, ZoomArea, IsZoomSelectionEnabled);
		DrawZoomButton(
				graphics,
				UnzoomButtonArea,
				false);
		// Images are drawn after both backgrounds so the icons sit on top of the fill and border.
		graphics.DrawImage(unzoomImage, UnzoomButtonArea);
		graphics.DrawImage(zoomImage, ZoomArea);
	}

	private void RecalculateLayout()
	{
		// Vertical layout runs first, then horizontal layout inside
		// SuspendLayout/ResumeLayout(false), which batches changes without forcing an immediate
		// layout pass.
		UpdateVerticalLayout();
		SuspendLayout();
		UpdateHorizontalLayout();
		ResumeLayout(false);
	}

	private void OnDiscardMaskClicked(object? sender, EventArgs e)
	{
		DiscardFrequencyMask();
	}

	private void OnMaskVisibilityChanged(object? sender, EventArgs e)
	{
		ApplyMaskVisibility();
	}


	private void OnImportMaskClicked(object? sender, EventArgs e)
	{
		// Clearing FileName keeps the dialog from preselecting the previously chosen file.
		frequencyMaskOpenDialog.FileName = string.Empty;
		if (frequencyMaskOpenDialog.ShowDialog() != DialogResult.OK)
		{
			return;
		}

		// The extension is compared case-insensitively, so both .CSV and .csv are accepted.
		if (string.Equals(
				    Path.GetExtension(frequencyMaskOpenDialog.FileName),
				    Resources.FileDialog_Csv_Extension,
				    StringComparison.OrdinalIgnoreCase))
		{
			LoadFrequencyMaskFile(frequencyMaskOpenDialog.FileName);
		}
		else
		{
			ShowUnsupportedFileTypeMessage();
		}
	}


	private void LoadFrequencyMaskFile(string path)
	{
		try
		{
			// FileShare.Read lets other processes keep reading the file while it is open here.
			using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			ImportFrequencyMask(stream);
		}
		catch (IOException)
		{
			ShowInfoMessage(Resources.FftLineGraph_FileIoError);
		}
	}

	private void ImportFrequencyMask(Stream stream)
	{
		try
		{
			// FrequencyMask is assigned only if ImportCsvData returns, so a failed import leaves
			// the previous mask in place.
			FrequencyMask = FrequencyMask.ImportCsvData(stream);
			// The import still succeeds, but the user is warned when no active channel uses the
			// mask's Y units.
			if (!channels.SparseValuesWithoutIndexes.ActiveChannelExistsUsingYUnits(FrequencyMask.YLimitValueUnits))
				ShowWarningMessage(string.Format(CultureInfo.CurrentCulture, frequencyMaskUnitsFormat, FrequencyMask.YLimitValueUnits.Symbol));
		}
		catch (FrequencyMaskImportException ex)
		{
			ShowInfoMessage(ex.Message);
		}
		catch (IOException)
		{
			ShowInfoMessage(Resources.FftLineGraph_FileIoError);
		}
	}


	private void ApplyMaskVisibility()
	{
		if (FrequencyMask != null)
			FrequencyMask.Visible = enableMaskMenuItem.Checked;
		Invalidate();
	}

	private void RebuildChannelsMenu()
	{
		channelStates.Clear();

		if (contextMenuItem is not null)
		{
			// Iterating backwards keeps RemoveAt from shifting items that have not yet been
			// visited.
			for (var i = contextMenuItem.DropDownItems.Count - 1;
			     i >= 0;
			     i--)
			{
				// Only buttons tagged with a channel are removed here; separators are removed in a
				// second pass after RemoveFilteredChannelsAlt.
				if (contextMenuItem.DropDownItems[i] is not ToolStripButton button) continue;
				if (button.Tag is not FftLineGraphChannel) continue;
				contextMenuItem.DropDownItems.RemoveAt(i);
			}

			RemoveFilteredChannelsAlt();

			for (var i = contextMenuItem.DropDownItems.Count - 1;
			     i >= 0;
			     i--)
			{
				if (contextMenuItem.DropDownItems[i] is not ToolStripSeparator) continue;
				contextMenuItem.DropDownItems.RemoveAt(i);
			}

			contextMenuItem.DropDownItems[1].Enabled = false;
		}

		Invalidate();
	}

	private void OnChannelButtonClick(object? sender, EventArgs e)
	{
		if (sender is not ToolStripButton { Tag: FftLineGraphChannel channel } button) return;
		// The toggled check state is written to both the button and the channel's Active flag in
		// one assignment.
		channel.Active = button.Checked = !button.Checked;
		Invalidate();
	}

	private void ClearOutdatedSignalLines()
	{
		foreach (var channel in channels.SparseValuesWithoutIndexes)
		{
			channel?.ClearSignalLinePointsIfOutdated();
		}
	}

	private void ClearVibrationBounds()
	{
		vibrationBounds.Clear();
	}

	private void ReplaceChannelsWithUnits(
			IEnumerable<FftLineGraphChannel> channelsToReplace,
			SIUnitBase units)
	{
		// ToList takes a snapshot because the loop replaces entries in channels and channelStates
		// while iterating.
		foreach (var channel in channelsToReplace.ToList())
		{
			// The index is read before the slot is overwritten, since IndexOf cannot find the old
			// channel afterwards.
			var index = (ScopeChannelIndex)channels.IndexOf(channel);
			var scaling = channelStates[channel];
			scaling.SetUnit(units);
			var replacement = new FftLineGraphChannel(
					channel.GraphLineStyle,
					scaling.GetScaledSignal(),
					channel.Name,
					true)
					{ YAxisUnits = units, Active = channel.Active };
			if (contextMenuItem != null)
			{
				foreach (var item in contextMenuItem.DropDownItems)
				{
					if (item is not ToolStripButton button) continue;
					// The matching menu button is retagged so later clicks toggle the replacement
					// rather than the discarded channel.
					if (button.Tag == channel)
					{
						button.Tag = replacement;
						break;
					}
				}
			}

			// The same scaling object is moved to the replacement's key, keeping channelStates in
			// step with channels.
			channelStates.Remove(channel);
			channelStates.Add(replacement, scaling);
			channels[(int)index] = replacement;
		}
	}
}
