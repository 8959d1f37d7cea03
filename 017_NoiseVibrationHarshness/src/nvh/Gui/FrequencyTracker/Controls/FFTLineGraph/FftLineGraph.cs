/*
 * Keeps the graph's channels in step across three places: the dictionary gqx, which maps each
 * channel to its sc object; the sparse collection gqw, which holds channels by index; and the
 * toggle buttons in gsk's drop-down, each tagged with its channel. ClearChannels empties the
 * dictionary and the tagged buttons, then repaints. ChannelButtonClick flips a channel's Active
 * flag. ConvertChannelUnits replaces each channel in all three places, because a channel cannot be
 * changed while it is a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;

using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// A control that displays one or many FFT signals as a line graph.
    /// </summary>
    public partial class FftLineGraph : Control, BrivaVik.IPrintable, MelnoZa.Common.Saving.ISavable, MelnoZa.Common.Loading.ILoadable
    {
        /// <summary>
        /// Parsed once per type, so each later format call reuses the parsed resource text instead
        /// of parsing it again.
        /// </summary>
        private static readonly CompositeFormat spectrumFormat = CompositeFormat.Parse(Resources.FFTLineGraph_Spectrum);

        private static readonly CompositeFormat maskImportUnitsMismatchFormat = CompositeFormat.Parse(Resources.FftLineGraphFrequencyMaskImportYLimitUnitsNotCurrentlyPresentOnGraph);
        /// <summary>
        /// Immutable pairing of a drawing point with the text drawn there.
        /// </summary>
        private readonly struct TextLabel
        {
            public readonly Point Location;
            public readonly String Text;
            public TextLabel(Point a, String b)
            {
                this.Location = a;
                this.Text = b;
            }
        }
        /// <summary>
        /// Represents the method that will handle the HelpClickedPoint event.
        /// </summary>
        /// <param name="sender">The object of type <see cref="Control"/> that sends this event.</param>
        /// <param name="id">
        /// The <see cref="Vibration"/> object in the control under the
        /// <see cref="Cursor.Position"/> whose dialog help page is to be displayed if one
        /// exists.
        /// </param>
        public delegate void OnHelpClickedPoint(Control sender, Vibration id);
        private struct GraphRegions
        {
            public RectangleF Bounds;
            public RectangleF PlotArea;
        }

        private void ClearChannels()
        {
            gqx.Clear();
            if (gsk != null)
            {
                // Walks backwards so that each RemoveAt only shifts items that have already been
                // checked.
                for (int i = gsk.DropDownItems.Count - 1; i >= 0; i--)
                {
                    switch (gsk.DropDownItems[i])
                    {
                        case ToolStripButton bt when bt.Tag is FftLineGraphChannel:
                            gsk.DropDownItems.RemoveAt(i);
                            break;
                    }
                }

                gtr();

                int c = gsk.DropDownItems.Count - 1;
                // Scans from the last item down to index 0 and removes every separator. When c
                // passes below zero, the item at index 1 is disabled, which needs at least two
                // items to remain after the removals.
                while (true)
                {
                    switch (c)
                    {
                        case < 0:
                            gsk.DropDownItems[1].Enabled = false;
                            break;
                        default:
                            switch (gsk.DropDownItems[c])
                            {
                                case ToolStripSeparator:
                                    gsk.DropDownItems.RemoveAt(c);
                                    break;
                            }
                            c--;
                            continue;
                    }

                    break;
                }
            }

            // Requests a repaint so the cleared channels disappear from the graph.
            Invalidate();
        }

        private void ChannelButtonClick(Object a, EventArgs b)
        {
            switch (a)
            {
                case ToolStripButton bt:
                    // Any ToolStripButton wired to this handler must carry a channel in its Tag,
                    // or this cast throws InvalidCastException.
                    FftLineGraphChannel fl = (FftLineGraphChannel)bt.Tag;

                    // The new checked state is written to both the button and the channel, so the
                    // check mark and Active always agree.
                    bt.Checked = fl.Active = !bt.Checked;

                    Invalidate();
                    break;
            }
        }

        private void ClearOutdatedSignalLinePoints()
        {
            using (IEnumerator<FftLineGraphChannel> fl = gqw.SparseValuesWithoutIndexes.GetEnumerator())
            {
                while (fl.MoveNext())
                {
                    switch (fl.Current)
                    {
                        // Null entries are empty slots in the sparse collection and are skipped.
                        case null:
                            break;
                        default:
                            fl.Current.ClearSignalLinePointsIfOutdated();
                            break;
                    }
                }
            }
        }

        private void ClearVibrationMarkers()
        {
            grd.Clear();
        }

        private void ConvertChannelUnits(IEnumerable<FftLineGraphChannel> a, SIUnitBase b)
        {
            // ToList takes a snapshot first, because gqx keys are removed and added in the loop.
            // If a were gqx.Keys itself, enumerating it directly would fail once the dictionary
            // changed.
            using (List<FftLineGraphChannel>.Enumerator c = a.ToList().GetEnumerator())
            {
                while (c.MoveNext())
                {
                    FftLineGraphChannel d = c.Current;
                    {
                        /*
                         * Note:  Do NOT modify the FftLineGraphChannel object in the
                         *        dictionary directly, it's used as the key, but instead
                         *        make a new one and swap them out
                         */
                        sc e = gqx[d];

                        e.hhp(b);

                        MelnoZa.Common.ScopeChannelIndex f = (MelnoZa.Common.ScopeChannelIndex)gqw.IndexOf(d);

                        FftLineGraphChannel g;
                        // The new channel keeps the old style, name and Active state, and takes
                        // its data from e.hhw(). It goes back into the same slot f, so the
                        // channel's position in gqw does not change.
                        gqw[(Int32)f] = g = new FftLineGraphChannel(d.GraphLineStyle, e.hhw(), d.Name, true) { YAxisUnits = b, Active = d.Active };

                        // Retags the first button that points at the old channel, so later clicks
                        // toggle the replacement.
                        foreach (var tsi in gsk!.DropDownItems)
                        {
                            if (tsi is ToolStripButton db && db.Tag == d)
                            {
                                db.Tag = g;
                                break;
                            }
                        }
                        // Removing the old key before adding the new one means the dictionary
                        // never holds both at once.
                        gqx.Remove(d);
                        gqx.Add(g, e);
                    }
                }
            }
        }

        private void ClearChannelsClick(Object a, EventArgs b)
        {
            ClearChannels();
        }

        private Boolean IsUntrackedChannel(FftLineGraphChannel a)
        {
            // A channel without data always counts as tracked. Only channels that have data but no
            // gqx entry return true.
            switch (a.Data)
            {
                case null:
                    return false;
                default:
                    return gqx.ContainsKey(a) == false;
            }
        }

        private void ApplyYAxisRange(FftLineGraphChannel a)
        {
            // Accelerometer channels take the gro range and all others take grp.
            a.RangeY = a.IsAccelerometerChannel() ? this.gro : this.grp;
        }
    }
}
