using System;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.DataTypes;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
    /// <summary>
    /// A control that displays information about a channel.
    /// </summary>
    public partial class ChannelInfoItem : UserControl
    {
        /// <summary>
        /// Initializes a new instance of ChannelInfoItem.
        /// </summary>
        public ChannelInfoItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the display data for a channel
        /// </summary>
        /// <param name="aChannel">A channel to display</param>
        internal void SetChannelInfo(ChannelSummary aChannel)
        {
            // aChannel must not be null; it is dereferenced without a check.
            this.labelChannelInfo.Text = aChannel.ChannelInfo;
            this.labelLocation.Text = aChannel.Location;
            // The text is still assigned when the label is hidden. The control grows but never
            // shrinks, so hiding this label does not reduce its size.
            this.labelOrientation.Visible = aChannel.DisplayOrientation;
            this.labelOrientation.Text = aChannel.Orientation;

            // The designer caps this label at 585 pixels wide with AutoSize on, so long notes wrap
            // at that width instead of widening the control. Keep this value and that MaximumSize
            // in step.
            this.labelNotes.Width = 585;
            this.labelNotes.Text = aChannel.Notes;
        }
    }

    namespace FFTLineGraph
    {
        /// <summary>
        /// An axis
        /// </summary>
        /// <param name="Range">The range of valid values for this axis</param>
        /// <param name="Units">The applicable unit</param>
        public record Axis(BrivaVik.Ranges.RangeD Range, BrivaVik.Units.UnitBase Units);

        /// <summary>
        /// Represents a "bobbing harmonic" order, defined by a frequency and has a color and optional name
        /// </summary>
        public record struct BobbingHarmonicMarker
        {
            /// <summary>
            /// The unit of the value
            /// </summary>
            public BrivaVik.Units.UnitBase Unit { get; set; }
            /// <summary>
            /// The frequency value of the harmonic
            /// </summary>
            public float Frequency { get; set; }
            /// <summary>
            /// An optional name for the harmonic
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// The marker color
            /// </summary>
            public Color Color { get; set; }
            /// <summary>
            /// The vibration that identifies the marker
            /// </summary>
            public NoiseVibrationHarshness.Vibrations.Vibration Id { get; set; }
        }
    }
}
