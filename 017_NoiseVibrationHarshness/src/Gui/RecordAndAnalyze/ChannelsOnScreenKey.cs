/*
 * Draws a legend of colored dots and channel names for the channels currently shown. The list is
 * rebuilt from the vibration settings when the configuration or the display mode changes, or when
 * RequestUpdate has set the shared flag and the application goes idle. UpdateChannelsOnScreen is
 * the single refresh path. It gets the list from GetCurrentChannelColorsAndNames, which copies the
 * composite channel tags, drops virtual or physical channels depending on the display mode, and
 * maps each remaining index to a color and a name. The control repaints only when that list
 * differs, and OnPaint enlarges the control to fit the drawn text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QuavoRix;
using NoiseVibrationHarshness.Settings;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze;

public class ChannelsOnScreenKey : Control
{
    /// <summary>
    /// Static, so it is shared by every instance; whichever instance's idle handler runs first
    /// after RequestUpdate clears it and refreshes.
    /// </summary>
    private static bool _wantsUpdate;
    
    private readonly VibrationSettings _vibrationSettings;
    /// <summary>
    /// Last list handed to OnPaint; it is replaced as a whole rather than edited in place, so
    /// UpdateChannelsOnScreen can compare a new list against it.
    /// </summary>
    private List<(Color Color, string Name)> _channelColorsAndNames = [];
    /// <summary>
    /// While this is null, RemovePhysicalChannelsForCurrentMode removes nothing.
    /// </summary>
    private DisplayMode? _currentDisplayMode;

    public ChannelsOnScreenKey(VibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;
        
        // Subscribing to the static Idle event keeps this control reachable until Dispose
        // unsubscribes it.
        Application.Idle += ApplicationOnIdle;
        UpdateChannelsOnScreen();
        
        _currentDisplayMode = _vibrationSettings.CurrentDisplayMode;
        _vibrationSettings.AddConfigurationListener(OnConfigurationChanged);
        _vibrationSettings.AddDisplayModeListener(OnDisplayModeChanged);
    }
    
    /// <summary>
    /// Only sets the flag, so repeated calls collapse into one rebuild, done when the message loop
    /// next goes idle.
    /// </summary>
    public static void RequestUpdate()
    {
        _wantsUpdate = true;
    }
    
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        Padding = new Padding(6, 6, 6, 6);
        // Derives a bold font from the current one, and enables double buffering to reduce flicker
        // on redraw.
        Font = new Font(Font, FontStyle.Bold);
        DoubleBuffered = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribes from the static Idle event and the settings listeners so that none of
            // them calls into a disposed control.
            Application.Idle -= ApplicationOnIdle;
            _vibrationSettings.RemoveConfigurationListener(OnConfigurationChanged);
            _vibrationSettings.RemoveDisplayModeListener(OnDisplayModeChanged);
        }
        base.Dispose(disposing);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        var boundingBox = new Rectangle(0, 0, 0, 0);
        var g = e.Graphics;

        var smoothingMode = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // Only the height of this sample text is used, as the row height that sets dot size and
        // spacing. Example: height 20 gives diameter round(6)=6, spacing ceil(4)=4, radius 3, and
        // names starting 12 px right of the left padding.
        var namesSize = TextRenderer.MeasureText(g, "ABCDEF 12", Font);
        int lineHeight = namesSize.Height;
        int diameter = (int)System.Math.Round(lineHeight * 0.3);
        int spacing = (int)System.Math.Ceiling(lineHeight * 0.2);
        int radius = diameter / 2;
        int namesOffset = diameter * 2;
        
        for (int i = 0; i < _channelColorsAndNames.Count; i++)
        {
            var (color, name) = _channelColorsAndNames[i];
            // Rows stack down from the top padding; with height 20 and spacing 4, row 2 starts at
            // y = 2*24+6 = 54.
            var y = i * (lineHeight + spacing) + Padding.Top;
            var lineCenter = y + lineHeight / 2;
            using var brush = new SolidBrush(color);
            // The dot is centered vertically on the row's text line.
            g.FillEllipse(brush, new Rectangle(Padding.Left, lineCenter - radius, diameter, diameter));
            
            var nameSize = TextRenderer.MeasureText(g, name, Font);
            var namesStartX = Padding.Left + namesOffset;
            TextRenderer.DrawText(g, name, Font, new Point(namesStartX, y), ForeColor);
            // The box starts as an empty rectangle at the origin, so the union also spans the
            // top-left corner. Its width and height therefore already include the left and top
            // padding and the name offset.
            boundingBox = Rectangle.Union(boundingBox, new Rectangle(namesStartX, y, nameSize.Width, nameSize.Height));
        }
            
        g.SmoothingMode = smoothingMode;

        int requiredWidth = boundingBox.Width + Padding.Right;
        int requiredHeight = boundingBox.Height + Padding.Bottom;
        // The control only grows to fit the rows; it never shrinks when channels disappear.
        if (requiredWidth > Width || requiredHeight > Height)
        {
            Size = new Size(Math.Max(requiredWidth, Width), Math.Max(requiredHeight, Height));
        }
    }

    private void ApplicationOnIdle(object sender, EventArgs e)
    {
        if (_wantsUpdate)
        {
            // Cleared before rebuilding, so later idle events do nothing until RequestUpdate sets
            // it again.
            _wantsUpdate = false;
            UpdateChannelsOnScreen();
        }
    }

    private void OnDisplayModeChanged(DisplayMode displayMode)
    {
        _currentDisplayMode = displayMode;    
        UpdateChannelsOnScreen();
    }

    private void OnConfigurationChanged()
    {
        UpdateChannelsOnScreen();
    }
    
    private List<(Color Color, string Name)> GetCurrentChannelColorsAndNames()
    {
        var channelColorsAndNames = new List<(Color Color, string Name)>();
        var channelTags = _vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetCompositeChannelsConfiguration();
        // A null composite configuration yields an empty list, which clears the legend on the next
        // comparison.
        if (channelTags is null)
        {
            return channelColorsAndNames;
        }

        var channels = new List<Velbebex.Collections.Generic.SparseArrayTools.ArrayIndexAndValue<MelnoZa.Common.ChannelTag>>();
        // Copies the sparse values into a list that RemovePhysicalChannelsForCurrentMode can
        // shorten without touching the settings.
        foreach (var tag in channelTags.SparseValues)
        {
            channels.Add(tag);
        }

        RemovePhysicalChannelsForCurrentMode(channels);

        foreach (var tag in channels)
        {
            var channel = tag.Value;
            
            if(channel.IsAvailable) continue;
            if(channel.IsStrobe) continue;
            
            // The sparse-array index is the scope channel index, and both the dot color and the
            // name are looked up from it.
            var channelIndex = (MelnoZa.Common.ScopeChannelIndex)tag.Index;
            var color = MelnoZa.Common.Controls.ColoredGraphLineStyles.GetColor(channelIndex);
            var name = MelnoZa.Common.ChannelIndexesNamesAndNumbers.GetChannelName(channelIndex);

            channelColorsAndNames.Add((color, name));
        }

        return channelColorsAndNames;
    }

    /// <summary>
    /// In any mode other than SingleAxis, removes the physical channel associated with each virtual
    /// channel; in SingleAxis, removes the virtual channels themselves. Nothing is removed when the
    /// mode is null or no virtual channel is present.
    /// </summary>
    private void RemovePhysicalChannelsForCurrentMode(List<Velbebex.Collections.Generic.SparseArrayTools.ArrayIndexAndValue<MelnoZa.Common.ChannelTag>> channels)
    {
        if(_currentDisplayMode is null) return;
        
        var virtualChannels = channels.Where(a =>
            MelnoZa.Common.ChannelIndexesNamesAndNumbers.IsVirtualChannel((MelnoZa.Common.ScopeChannelIndex)a.Index)).ToList();
        if (virtualChannels.Any())
        {
            var channelIndexes = new List<MelnoZa.Common.ScopeChannelIndex>(virtualChannels.Count());
            if (_currentDisplayMode.Value != DisplayMode.SingleAxis)
            {
                foreach (var channel in virtualChannels)
                {
                    var physical = MelnoZa.Common.ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel((MelnoZa.Common.ScopeChannelIndex)channel.Index);
                    channelIndexes.Add(physical);
                }
            }
            else
            {
                foreach (var channel in virtualChannels)
                {
                    var c = (MelnoZa.Common.ScopeChannelIndex)channel.Index;
                    channelIndexes.Add(c);
                }
            }

            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (var i = channels.Count - 1; i >= 0; i--)
            {
                var channel = channels[i];
                if (((MelnoZa.Common.ScopeChannelIndex)channel.Index).In(channelIndexes))
                {
                    channels.RemoveAt(i);
                }
            }
        }
    }

    private void UpdateChannelsOnScreen()
    {
        var channelCurrentColorsAndNames = GetCurrentChannelColorsAndNames();
        // Tuples compare by color and name row by row, so an unchanged list causes no repaint on
        // idle or settings events.
        if(channelCurrentColorsAndNames.SequenceEqual(_channelColorsAndNames)) return;

        _channelColorsAndNames = channelCurrentColorsAndNames;
        
        Invalidate();
    }
}
