using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Input;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Devices;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using BrivaVikResources = BrivaVik.Properties.Resources;
using Point = System.Drawing.Point;
using Region = System.Drawing.Region;
using Rectangle = System.Drawing.Rectangle;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// This is a FFT line graph control for NoiseVibrationHarshness
    /// </summary>
    public partial class FftLineGraph : System.Windows.Forms.Control, BrivaVik.IPrintable, MelnoZa.Common.Saving.ISavable, MelnoZa.Common.Loading.ILoadable
    {
        #region Methods

        #region Support

        /// <summary>
        /// Support for Y axis range calculation.
        /// </summary>
        /// <param name="the_channels  ">Channels</param>
        /// <param name="y_min   ">Minimum Y</param>
        /// <returns>
        /// Y axis range calculation
        /// </returns>
        private static RangeD Range_Y_calc(IEnumerable<FftLineGraphChannel> the_channels, double y_min)
        {
            // Select maximum Y field from channels
            var y = 0.0;
            // Takes the largest finite RangeY.High across channels that have data. Because y
            // starts at 0, negative highs never count. Example: highs 3.5, infinity and 2 with
            // y_min 0 give (0, 3.5).
            foreach (var ch in the_channels)
            {
                if (ch.Data == null)
                {
                    continue;
                }

                var signal = ch.Data;
                // Infinite highs are skipped so that one channel cannot make the axis unbounded.
                if (y < signal.RangeY.High && !double.IsInfinity(signal.RangeY.High))
                {
                    y = signal.RangeY.High;
                }
            }

            // Check minimal Y (avoid over-ranges)
            return y > y_min && y != 0.0 ? new RangeD(y_min, y) : null;
        } // rangeYcalc

        /// <summary>
        /// Returns a value indicating whether this instance has misc checksum.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has misc checksum; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasMiscChecksum()
        {
            // True only when the Oem feature parses as an OemType equal to None. An unparseable
            // value gives false.
            bool hasDevelopmentAccess = false;
            if (Enum.TryParse<OemType>(FeaturesLookup.GetInstance().GetFeature(StandardMaxChannelFeatureKeys.Oem), out OemType oemValue))
            {
                hasDevelopmentAccess = oemValue == OemType.None;
            }

            return hasDevelopmentAccess;
        }

        /// <summary>
        /// Returns a value indicating whether development features exist.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has development features; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasDevelopmentFeatures()
        {
            // A missing feature defaults to empty and yields false. The comparison trims the value
            // and ignores case.
            var developmentModeRunning = FeaturesLookup.GetFeatureUsingDefaultInstance(StandardMaxChannelFeatureKeys.DevelopmentMode, string.Empty).Trim();
            return developmentModeRunning.Equals(StandardMaxChannelFeatureValues.DevelopmentMode, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Returns a value indicating whether this instance has development settings.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has development settings; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasDevelopmentSettings()
        {
            bool misreChecksum = HasMiscChecksum();
            bool isInDevelopmentMode = HasDevelopmentFeatures();

            return misreChecksum || isInDevelopmentMode;
        }

        /// <summary>
        /// Gets the marker layout now.
        /// </summary>
        /// <param name="rect">The marker rect.</param>
        /// <returns>The new grower size</returns>
        private static Rectangle GrowMarkerLayout(Rectangle rect)
        {
            // Grows the rectangle by ScopeAreaLineWidth on every side. With width 2,
            // (10,10,100,50) becomes (8,8,104,54).
            int x = rect.Location.X - ScopeAreaLineWidth;
            int y = rect.Location.Y - ScopeAreaLineWidth;
            int width = rect.Size.Width + ScopeAreaLineWidth + ScopeAreaLineWidth;
            int height = rect.Size.Height + ScopeAreaLineWidth + ScopeAreaLineWidth;
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Removes channels from graph
        /// </summary>
        private void RemoveChannelsFromGraph()
        {
            // Remove unwanted channels
            ScopeChannelIndex[] channelsToRemove = gqw.SparseIndexesWithoutValues.Select(x => (ScopeChannelIndex)x).Where(x => x < ScopeChannelIndex.ChannelA || ScopeChannelIndex.ChannelZ < x).ToArray();
            // Collected with ToArray first so the sparse collection is not changed while it is
            // being enumerated. This pass touches only indexes outside ChannelA..ChannelZ.
            for (int n = 0; n < channelsToRemove.Length; n++)
            {
                ScopeChannelIndex ch = channelsToRemove[n];
                gqw[(int)ch] = null;
            }
        }

        /// <summary>
        /// Adds the vibration channels to graph.
        /// </summary>
        private void AddVibrationChannelsToGraph()
        {
            // Remove unwanted FFT channels
            ScopeChannelIndex[] fftChannelsToRemove = gqw.SparseIndexesWithoutValues.Select(x => (ScopeChannelIndex)x).Where(x => ScopeChannelIndex.ChannelA <= x && x <= ScopeChannelIndex.ChannelZ).ToArray();
            // Same pattern as RemoveChannelsFromGraph, but limited to indexes inside
            // ChannelA..ChannelZ.
            for (int n = 0; n < fftChannelsToRemove.Length; n++)
            {
                ScopeChannelIndex ch = fftChannelsToRemove[n];
                gqw[(int)ch] = null;
            }
        }

        /// <summary>
        /// Adds channel to graph.
        /// </summary>
        private void AddChannel(ScopeChannelIndex channel)
        {
            // Creates a channel only when the slot is empty, so an existing channel keeps its
            // data. The line style depends on the channel index.
            if (gqw.HasNoSparseValueAtIndex((int)channel))
            {
                var lineStyle = ColoredGraphLineStyles.GetLineStyle(channel);
                gqw[(int)channel] = new FftLineGraphChannel(lineStyle);
            }
        }

        /// <summary>
        /// Saves the current frequency mask to the specified file map.
        /// </summary>
        /// <param name="fileMap">The file map.</param>
        private void SaveFrequencyMask(Dictionary<string, byte[]> fileMap)
        {
            // Do not save NULL
            if (FrequencyMask != null)
            {
                // A null mask leaves any existing map entry untouched. Otherwise the entry for
                // this key is overwritten.
                byte[] bytes;
                using (var stream = new MemoryStream())
                {
                    FrequencyMask.Save(stream);
                    bytes = stream.ToArray();
                }

                fileMap[StandardMaxMiscFileNames.FrequencyMask + FileToolConstants.FileExtension] = bytes;
            }
        }

        private  void UpdateLimitsIndicatorLayout()
        {
            // Width and gsn are cached, so the layout is recomputed only when either one changes.
            if (gsl == Width && gso == gsn)
            {
                return;
            }

            gsl = Width;
            gso = gsn;

            //Padding 
            gsv.gwj.X = gsn;
            gsv.gwj.Y = FrequencyMarginYTop;

            //Width
            gsv.gwj.Width = Width - (gsn + _statusIndicatorHeight);

            //X margin 
            gsv.gwk.X = gsv.gwj.X - ScopeAreaLineWidth;
            gsv.gwk.Y = gsv.gwj.Y - ScopeAreaLineWidth;
            gsv.gwk.Width = gsv.gwj.Width + ScopeAreaLineWidth;

            // Indicator 
            grw = new Rectangle(0, (int)gsv.gwj.Height, Width, _statusIndicatorHeight);

            //Cache
            InvalidateAllSignalDrawCache();

            //Draw
            Invalidate();
        }

        /// <summary>
        /// Updates the layout.
        /// </summary>
        private void UpdateLayout()
        {
            // Only a height change matters here; width is handled in UpdateLimitsIndicatorLayout.
            if (gsm == Height)
            {
                return;
            }

            gsm = Height;

            gsv.gwj.Height = Height - FrequencyMarginYBottom;
            gsv.gwk.Height = gsv.gwj.Height + ScopeAreaLineWidth;
        } // updateLayout

        /// <summary>
        /// Calculates the points.
        /// </summary>
        /// <returns>The Peak Points</returns>
        private Point[] CalculatePoints()
        {
            // Places grk points evenly along the bottom of gwk. Width 100 with grk 4 gives x
            // offsets 0, 25, 50 and 75, so the right edge is never reached.
            var pts = new Point[grk];
            var pw = gsv.gwk.Width / grk;
            for (var n = 0; n < grk; ++n)
            {
                var x = (int)(gsv.gwk.X + n * pw);
                var bot = (int)((int)gsv.gwk.Y + gsv.gwk.Height);
                pts[n] = new Point(x, bot);
            }
            return pts;
        } // calculatePoints

        /// <summary>
        /// Create an open file dialog to get file path
        /// </summary>
        private void CreateOpenFileDialog()
        {
            var csv = NoiseVibrationHarshness.Properties.Resources.FftLineGraphFrequencyMaskImportDialogFilterCsvFiles;
            // The CSV filter is listed first, followed by the all-files filter.
            var filter = csv + _ImportFilterAllFiles;
            gsc = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                DefaultExt = _ImportDefaultExtensions,
                Filter = filter,
                FilterIndex = 0,
                AddExtension = false,
                DereferenceLinks = true,
                InitialDirectory = string.Empty,
                RestoreDirectory = false,
                SupportMultiDottedExtensions = true,
                ShowHelp = false,
                Title = NoiseVibrationHarshness.Properties.Resources.FftLineGraphFrequencyMaskImportDialogTitle,
            };
        }

        /// <summary>
        /// Resolve bounding box.
        /// </summary>
        /// Return boundary box, that can be coupled too. Prioritize style;
        /// first comes the markers, second comes the vibrations.
        /// <param name="p">Clicked point</param>
        /// <returns>
        /// Id of clicked on bounding box, else null
        /// </returns>
        private Vibration ClickedOnBoundingBoxVibrations(Point p)
        {
            ///*******************************************************************************///
            ///                                                                               ///
            ///                         MarkerBoundBoxes Begin                                ///
            ///                                                                               ///
            ///*******************************************************************************///

            if (grl)
            {
                // Markers are checked only when grl is set, and before vibration peaks, so an
                // overlapping marker wins. The first box that contains the point is returned.
                foreach (MarkerBoundBox mbbox in gqy)
                {
                    var r = mbbox.Rect;
                    if (r.Contains(p))
                    {
                        return mbbox.Id; // Return bounded object;
                    }
                }
            }
            ///*******************************************************************************///
            ///                                                                               ///
            ///                         MarkerBoundBoxes End                                  ///
            ///                                                                               ///
            ///*******************************************************************************///

            ///*******************************************************************************///
            ///                                                                               ///
            ///                         VibrationPeaks Begin                                  ///
            ///                                                                               ///
            ///*******************************************************************************///
            foreach (KeyValuePair<Vibration, Rectangle>  pair in grd)
            {
                var r = pair.Value;
                if (r.Contains(p))
                {
                    return pair.Key; // Return bounded object;
                }
            }
            ///*******************************************************************************///
            ///                                                                               ///
            ///                         VibrationPeaks End                                    ///
            ///                                                                               ///
            ///*******************************************************************************///
            return null;
        }

        /// <summary>
        /// Draws the signal point of the graph.
        /// </summary>
        /// <param name="g">The graphics instance to use.</param>
        /// <param name="pos">The position of the graph.</param>
        /// <param name="x">The x position.</param>
        /// <param name="val">The y position.</param>
        /// <param name="brush">The brush to draw with.</param>
        /// <param name="rangeY">The range Y of the graph.</param>
        private void DrawSignalPoint(Graphics g, int pos, float x, float val, Brush brush, RangeD rangeY)
        {
            RectangleF r = GetGraphRectangle(pos, x, val, rangeY);
            g.FillRectangle(brush, r);
        }

        /// <summary>
        /// Gets the rectangle 2D that represents the signal graph
        /// </summary>
        /// <param name="pos">The position of the signal point.</param>
        /// <param name="x">The x position.</param>
        /// <param name="val">The y position.</param>
        /// <param name="rangeY">The range Y of the graph.</param>
        /// <returns>The rectangle of the signal of the graph.</returns>
        private RectangleF GetGraphRectangle(int pos, float x, float val, RangeD rangeY)
        {
            // The bar height is val / rangeY.High of the plot height, and rangeY.Low is ignored.
            // Example: val 5, High 10 and height 200 give a 100 px bar.
            var v = val / rangeY.High * gsv.gwk.Height;
            double xt = gsv.gwj.X + pos * x;
            double yt = Height - gsv.gwk.Y - v;
            var r = new RectangleF((float)xt, (float)yt, x, (float)v);
            return r;
        }

        /// <summary>
        /// Draws the channel.
        /// </summary>
        /// <param name="g">The graphics instance to use.</param>
        /// <param name="channel">The channel.</param>
        private void DrawChannel(Graphics g, FftLineGraphChannel channel)
        {
            var data = channel.Data;
            // gsd selects line drawing; otherwise the data is drawn as bars.
            if (gsd)
            {
                DrawSignal(g, channel, channel.GraphLineStyle);
                return;
            }
            // Bars are drawn only when the data covers RangeX.High, from index 0 up to that
            // converted index.
            if (data.RangeX.Includes(RangeX.High))
            {
                var points = data.ConvertX(RangeX.High);
                float x = 0;
                float y = 0;
                for (var n = 0; n < points; ++n)
                {
                    // Each bar gets an equal share of the plot width.
                    x = gsv.gwk.Width / points;
                    y = data.Data[n];
                    DrawSignalPoint(g, n, x, y, channel.Brush, channel.RangeY);
                }
            }
        }

        /// <summary>
        /// Draws the signal.
        /// </summary>
        /// <param name="g">The graphics instance to use.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="style">The style.</param>
        private void DrawSignal(Graphics g, FftLineGraphChannel channel, GraphLineStyle style)
        {
            // Calculate signal line points
            // (If line is to small, we wont draw it, DrawLines causes exceptions)
            channel.SignalLinePoints ??= CalculateSignalLine(channel);
            PointF[] linePtr = channel.SignalLinePoints;
            // DrawLines needs at least two points.
            if (linePtr == null || linePtr.Length <= 1)
            {
                return;
            }

            // Prepare style
            using var pen        = new Pen(style.Color);
            pen.DashStyle        = style.DashStyle;

            // Prepare graphics
            var              smoothingModeState  = g.SmoothingMode;

            // Setup style changes
            g.SmoothingMode                      = SmoothingMode.Default;
            pen.Width                            = style.LineWidthIn2dFrequencyGraph;

            // Draw lines to screen
            using var clipRegion                 = g.Clip;

            // Graphics.Clip returns a copy; the clone is kept to restore the original clip
            // afterwards.
            using var clipRegionClone            = (Region)clipRegion.Clone();

            var      rectangle                   = gsv.gwk;

            var      rectangleh                  = rectangle;
                      // The clip is extended downward by one line width so a line lying on the
                      // bottom edge is not cut off.
                      rectangleh.Height          = rectangle.Height + ScopeAreaLineWidth;

                      clipRegion.Intersect(rectangleh);

                      g.Clip                    = clipRegion;

                      g.DrawLines(pen, channel.SignalLinePoints);

                      // The clip and smoothing are restored so that later drawing on the same
                      // Graphics is unaffected.
                      g.Clip                    = clipRegionClone;
                      g.SmoothingMode           = smoothingModeState;
        }

        /// <summary> 
        /// Calculates the signal line.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The point of the line</returns>
        private PointF[] CalculateSignalLine(FftLineGraphChannel channel)
        {
            // Returns null when there are no points. The result is cached in SignalLinePoints
            // until the draw cache is invalidated.
            var data = channel.Data;
            var points = GetSignalPoints(channel);
            PointF[] ret = null;
            if (points > 0)
            {
                var rangeY = channel.RangeY;
                var x = GetScopeWidth(points);
                // yfraction = (value - Low) / Length. Example: Low 0, Length 10 and value 5 give
                // 0.5; with Bottom 300 and Height 200, yt is 200.
                var yheight = ((double)1) / rangeY.Length;
                var list = new List<PointF>(points);
                var startX = GetStartX(channel);
                for (var n = 0; n < points; ++n)
                {
                    var pos = n + startX;
                    // Indexes past the end of the data are skipped, so the result can hold fewer
                    // than points entries.
                    if (pos < data.Data.Length)
                    {
                        var xt = gsv.gwk.X + n * x;
                        var yfraction = yheight * (((float)data.Data[pos])- rangeY.Low);
                        var yt = gsv.gwk.Bottom - (gsv.gwk.Height * yfraction);
                        // Clamps yt to MinSignalLineY..MaxSignalLineY.
                        yt = Math.Min(yt, MaxSignalLineY);
                        yt = Math.Max(yt, MinSignalLineY);
                        list.Add(new PointF((float)xt, (float)yt));
                    }
                }

                ret = list.ToArray();
            }

            return ret; 
        } // getSignalLine

        /// <summary>
        /// Gets the get X.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The x location</returns>
        private int GetStartX(FftLineGraphChannel channel)
        {
            // Starts at the index of RangeX.Low when the data covers it; otherwise starts at 0.
            return channel.Data.RangeX.Includes(RangeX.Low) ? channel.Data.ConvertX(RangeX.Low) : 0;
        }

        /// <summary>
        /// Gets the actual width of the scope.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>The actual width of the scope</returns>
        private double GetScopeWidth(int points)
        {
            // Pixels per point: width 500 with 250 points gives 2. The only caller passes points >
            // 0.
            return (double)gsv.gwk.Width / (double)points;
        }

        #endregion

        #endregion
    } // FftLineGraph
} // NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
