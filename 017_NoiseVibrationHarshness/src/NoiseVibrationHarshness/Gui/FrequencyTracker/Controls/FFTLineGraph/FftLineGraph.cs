/*
 * Part of a graph control that plots spectrum channels. It adds user-named virtual reference
 * channels built from an existing channel's unscaled spectrum, stores each in the sparse display
 * collection, pairs it with its constructor for later unit updates, and gives it a toggle button
 * in the Show menu. X-axis zoom keeps a stack of earlier ranges that a middle-click release pops.
 * The remaining members build the frequency mask menu, free owned drawing and menu resources, and
 * send the mouse wheel to either curve zoom or cursor resizing.
 */
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System.Data.Common;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Xml.Linq;
using static NoiseVibrationHarshness.Gui.Helpers.GraphMarkers;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
   public void CreateReferenceChannel(
     IVibrationAnalyserAllChannelResults channelAllChannelResult, string description,
     double voltageToGScale,
     ScopeChannelIndex sourceChannelIndex)
   {
      // With virtual channels disabled or no source result, the method returns before any dialog
      // is shown.
      if (!AllowVirtualChannels) return;
      if (channelAllChannelResult == null) return;

      ReferenceWaveformConstructor referenceWaveformConstructor = new(
        unitBase: channelAllChannelResult.UnitBase,
        new SoundPressureWeightings(),
        unscaledWaveformGivenInAllUnits: channelAllChannelResult.UnscaledSpectrum,
        voltageToGScale: voltageToGScale
      );

      SignalF waveformToCreateReferenceChannelFrom =
        referenceWaveformConstructor.GenerateWaveformFromExistingSPLWeightingAndGScale();

      // If generation yields no data, creation stops before the user is asked for a name.
      if (waveformToCreateReferenceChannelFrom.Data == null) return;

      // Reference waveforms are numbered from one: with two already created, Count + 1 puts 3 into
      // the default name.
      string name = string.Format(System.Globalization.CultureInfo.CurrentCulture,
        _toolTipFormat,
        _referenceWaveformConstructors.Count + 1, description);
      {
         // The name is passed by ref so the user can edit it; Cancel drops the whole creation.
         if (InputBox(
               NoiseVibrationHarshness.Properties.Resources.FFTLineGraph_ReferenceWaveforms,
               NoiseVibrationHarshness.Properties.Resources.FFTLineGraph_EnterName,
               ref name) == DialogResult.Cancel)
         {
            return;
         }
      }
      // The slot is the lowest reference index offset by the number of existing reference
      // channels. With two existing, it is Lowest + 2.
      ScopeChannelIndex pastTheLastReferenceChannelIndex =
        (ScopeChannelIndex)(ChannelIndexesNamesAndNumbers.LowestValidReferenceWaveformChannelIndex + _referenceWaveformConstructors.Count);

      // Once the slot would pass the highest valid reference index, nothing is created, even
      // though the user has already entered a name.
      if (pastTheLastReferenceChannelIndex > ChannelIndexesNamesAndNumbers.HighestValidReferenceWaveformChannelIndex)
      {
	      return;
      }

      FftLineGraphChannel referenceWaveformChannel = new(
        name: name,
        channelIndex: CreateTrueReferenceForDefaultSources(sourceChannelIndex, pastTheLastReferenceChannelIndex),
        waveformSignal: waveformToCreateReferenceChannelFrom, isVirtual: true)
      {
         YAxisUnits = channelAllChannelResult.UnitBase
      };
      // The slot index and the default name both use the Count taken before this Add.
      _currentChannelsToDisplay[(int)pastTheLastReferenceChannelIndex] = referenceWaveformChannel;
      _referenceWaveformConstructors.Add(referenceWaveformChannel, referenceWaveformConstructor);

      int textLength = 0;
      // A separator is inserted only while the menu holds exactly two items. After that the count
      // is above two, so later reference buttons get no further separator.
      if (_showToolStripMenu.DropDownItems.Count == 2)
      {
         _showToolStripMenu.DropDownItems.Add(new ToolStripSeparator());
      }

      // Tag carries the channel so the click handler can find which one to toggle. The button
      // starts checked to match a channel that is being shown.
      ToolStripButton channelToggleButton =
      new(referenceWaveformChannel.Name)
      {
         AutoSize = true,
         Checked = true,
         Tag = referenceWaveformChannel
      };

      _showToolStripMenu.DropDownItems.Add(channelToggleButton);
      channelToggleButton.Click += ChannelToggleButton_Click;

      textLength = 0;
      // The width comes from the widest ToolStripMenuItem only. ToolStripButtons, including the
      // one just added, fail the type test and are ignored.
      foreach (var item in _showToolStripMenu.DropDownItems)
      {
	      if (item is ToolStripMenuItem i && i.Width > textLength)
         {
			    textLength = i.Width;
         }
      }
			_showToolStripMenu.DropDownItems[1].Enabled = true;
			_showToolStripMenu.DropDown.Width = textLength;
      _showToolStripMenu.DropDown.Invalidate();
      _showToolStripMenu.DropDown.Refresh();
      Invalidate();
      // Display ranges are recomputed so the new channel's values are included.
      ResetDisplayRanges();
   }

   public void InvalidateAllSignalDrawCache()
   {
     // Each stored channel drops its cached drawing and is redrawn in full on the next paint.
     _currentChannelsToDisplay.ForEachSparseValue(_ => _.InvalidateDrawCache());
   }

   public void ClearBoundBoxMarkers() => _markerBoundBoxes.Clear();

   public void UnzoomScreen()
   {
      // The zoom flag is cleared even when there is no saved range to go back to.
      _isZoomed = false;
      if (_zoomStates.Count <= 0)
      {
         return;
      }

      // The X range on top of the stack is restored, so each call steps back one zoom level.
      RangeX = _zoomStates.Pop();
      ClearAllZoomState();
      InvalidateAllSignalDrawCache();
    }
  

  /// <summary>
  /// The minimum and maximum are taken over accelerometer channels only, with the low end of the
  /// g-axis range passed in.
  /// </summary>
  public RangeD GetMaxMinAccelRange() =>
    GetMinMaxRangeFromCollection(_currentChannelsToDisplay.SparseValuesWithoutIndexes.
    WhereNotNull().Where(_ => _.IsAccel),
      _yGseAxisRange.Low);

  /// <summary>
  /// Same as above for non-accelerometer channels, using the low end of the pressure-axis range.
  /// </summary>
  public RangeD GetMaxMinMicRange() =>
    GetMinMaxRangeFromCollection(_currentChannelsToDisplay.SparseValuesWithoutIndexes.
    WhereNotNull().Where(_ => !_.IsAccel),
      _yPaAxisRange.Low);

  public void UpdateReferenceWaveformsUnitBase(SIUnitBase gScale, SIUnitBase splWeighting)
  {
     // Under the lock, a group is updated only if some channel in it differs from the target unit,
     // and then every channel of that kind is passed on.
     using (_referenceWaveformLock.EnterScope())
     {
        if (_referenceWaveformConstructors.Count == 0) return;

        if (_referenceWaveformConstructors.Keys.Any(_ => _.IsAccel && _.YAxisUnits != gScale))
        {
           UpdateReferenceChannelsUnitBase(_referenceWaveformConstructors.Keys.Where(_ => _.IsAccel), gScale);
        }
        if (_referenceWaveformConstructors.Keys.Any(_ => !_.IsAccel && _.YAxisUnits != splWeighting))
        {
           UpdateReferenceChannelsUnitBase(_referenceWaveformConstructors.Keys.Where(_ => !_.IsAccel), splWeighting);
        }
     }
  }

  public void DiscardFrequencyMask()
  {
    FrequencyMask = null;
  }

  public ToolStripMenuItem CreateFrequencyMaskMenuItem()
  {
    // The menu stays hidden until a frequency mask exists.
    _frequencyMaskMenuItem = new ToolStripMenuItem(NoiseVibrationHarshness.Properties.Resources.FFTLineGraph_FrequencyMask)
    {
      AutoSize = true,
      Visible = HasFrequencyMask()
    };

    _frequencyMaskMenuItem.DropDown.AutoSize = true;

    _importMenuItem = new ToolStripMenuItem(NoiseVibrationHarshness.Properties.Resources.FFTLineGraph_Import)
    {
      AutoSize = true
    };

    _importMenuItem.Click += new EventHandler(ImportMenuItem_Click);

    _removeMenuItem = new ToolStripMenuItem(NoiseVibrationHarshness.Properties.Resources.FFTLineGraph_Remove) { AutoSize = true };

    _removeMenuItem.Click += new EventHandler(RemoveMenuItem_Click);

    _toolStripMenuSeparator = new ToolStripSeparator();

    _traceToolStripMenu = new ToolStripMenuItem(NoiseVibrationHarshness.Properties.Resources.FFTBarGraph_Show)
    {
      Checked = true,
      AutoSize = true,
      CheckOnClick = true
    };

    // Toggling the trace item runs the same CheckedChanged handler as the Show menu.
    _traceToolStripMenu.CheckedChanged += new EventHandler(ShowToolStripMenu_CheckChanged);

    ToolStripItem[] itemsToAdd = [
        _importMenuItem,
        _removeMenuItem,
        _toolStripMenuSeparator,
        _traceToolStripMenu
    ];

    _frequencyMaskMenuItem.DropDownItems.AddRange(itemsToAdd);

    // Colours are applied after every sub-item exists, so each item gets them.
    DetermineForecolorsOfMenus();

    return _frequencyMaskMenuItem;
  }

  protected override void Dispose(bool disposing)
  {
     // The flag limits managed clean-up to the first call, while base.Dispose still runs on every
     // call.
     if (!_isDisposed)
     {
        if (disposing)
        {
           _cursorBitmap?.Dispose();
           _moveCursorBitmap?.Dispose();
           _columnHeaderFont?.Dispose();
           _openFileDialog.Dispose();
           _headerFont?.Dispose();
           _headerBoldUnderlinedFont?.Dispose();
           _showToolStripMenu?.Dispose();
           _frequencyMaskMenuItem?.Dispose();
           _importMenuItem?.Dispose();
           _removeMenuItem?.Dispose();
           _traceToolStripMenu?.Dispose();
           _toolStripMenuSeparator?.Dispose();
           _gridLineBrush?.Dispose();
           _headerBoldFont?.Dispose();
           _graphShadowBrush?.Dispose();
           _markerInitialPen?.Dispose();
           _toolTipFont?.Dispose();
           _toolTip?.Dispose();
        }

        _isDisposed = true;
     }

     base.Dispose(disposing);
  }

  protected override void OnMouseWheel(MouseEventArgs e)
  {
    if (_isMouseWheelEnabled)
    {
      // Menu colours are switched while the wheel is handled and reset afterwards. The reset and
      // the base call also run when the wheel is disabled.
      ResetColorsOnMenuToolStrip(true);
      // The wheel zooms around the mouse X position unless the cursor is being resized, in which
      // case the delta changes the cursor size instead.
      if (!_hasResizedCursor)
      {
        ZoomCurves(e.X, e.Delta);
      }
      else
      {
				IncreaseCursorSize(e.Delta);
			}

      // Cached drawings are dropped because the X range or cursor size may have changed.
      InvalidateAllSignalDrawCache();
      Refresh();
		}

    ResetColorsOnMenuToolStrip(false);
    base.OnMouseWheel(e);
  }

  protected override void OnMouseEnter(EventArgs e)
  {
    HandleMouseWheelWhenEnteringScreen();
    base.OnMouseEnter(e);
  }

  protected override void OnMouseUp(MouseEventArgs e)
  {
		if (e.Button == MouseButtons.Right)
		{
			// A right-button release ends a drag zoom only if it falls outside the current bound
			// box. The drag rectangle is then zeroed so the next drag starts clean.
			if (_isDraggingToZoom && !_currentBoundBoxBeingDrawn.Contains(e.X, e.Y))
			{
				ResetColorsOnMenuToolStrip(false);
				ZoomToRectangle(SharedDrawFunctions.TransformZoomRectangle(_startDragMouseLocation));

				_startDragMouseLocation.X = 0;
				_startDragMouseLocation.Width = 0;

				_startDragMouseLocation.Y = 0;
				_startDragMouseLocation.Height = 0;
			}
			else
			{
				ResetColorsOnMenuToolStrip(false);
				// When there is no zoom drag, releasing the right button drops the active cursor.
				_currentCursor = null;
			}

			// Drag and click state is reset in both branches before repainting.
			_isDraggingMouseLocation = false;
			_hasResizedCursor = false;

			_rightClickLocation = default;
			_startingClickLocation = default;
			Refresh();
    }
    else if (e.Button == MouseButtons.Middle)
    {
      // A middle-button release undoes one zoom step.
      UnzoomScreen();
    }

    base.OnMouseUp(e);
  }
}
