/*
 * A custom-painted Windows Forms control that plots frequency data with markers, zoom state, an
 * optional frequency mask and printing support. The constructor builds fonts and layout, creates
 * default markers and hooks the mouse-leave handler, and the properties mostly store values, with
 * some also triggering a redraw or a rebuild. Markers can arrive from XML and from a binary
 * stream. LoadFromXml raises a one-shot flag that makes the next LoadObject keep the XML markers,
 * so on restore the XML load must run before the binary load. Saving writes the markers to the
 * binary stream and then stores the mask among the embedded files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.FrequencyMasks;
using Velbebex.Collections.Generic.SparseArrayTools;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
    {
        /// <summary>
        /// Element name shared by SaveXml and LoadFromXml, so both sides of a round trip find the
        /// same node.
        /// </summary>
        public const string XmlElementFftLineGraphMarkers = "Markers";
        private const string FrequencyMaskFileName = "Frequency graph frequency mask 1.bin";
        private readonly Stack<RangeD> RangeHistory = new Stack<RangeD>();
        private readonly Lock drawLock = new Lock();
        private readonly Font axisFont;
        private readonly Font axisFont2;
        private readonly Bitmap CachedGridBitmap;
        private readonly Bitmap CachedOverlayBitmap;
        private readonly SparseArray<FftLineGraphChannel> channels = new SparseArray<FftLineGraphChannel>(null, 0) { ExpandOnWrite = true };
        private readonly Dictionary<FftLineGraphChannel, SignalScaling> channelStates = new Dictionary<FftLineGraphChannel, SignalScaling>();
        private readonly List<MarkerBoundBox> boundBoxes = [];
        /// <summary>
        /// Alpha 17 of 255 is about 7% opacity, so areas filled with this brush stay see-through
        /// over whatever was drawn beneath.
        /// </summary>
        private readonly Brush fillBrush = new SolidBrush(Color.FromArgb(17, Color.CornflowerBlue));
        private readonly Brush BackgroundBrush = new SolidBrush(Color.White);
        private readonly Font boldFont;
        private readonly Pen axisPen = new Pen(Color.Black);
        private readonly Dictionary<Vibration, Rectangle> vibrationBounds = new Dictionary<Vibration, Rectangle>();
        private readonly VibrationCustomToolTip toolTip = new VibrationCustomToolTip();
        private readonly Font boundBoxFont = new Font(new FontFamily("Microsoft Sans Serif"), 9.25F, FontStyle.Bold, GraphicsUnit.Pixel);
        private readonly ToolStripMenuItem frequencyMaskMenu = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_FrequencyMask) { AutoSize = true };
        private readonly ToolStripMenuItem editMaskMenuItem = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_Import) { AutoSize = true };
        private readonly ToolStripMenuItem clearMaskMenuItem = new ToolStripMenuItem(Properties.Resources.FFTLineGraph_Remove) { AutoSize = true };
        private readonly ToolStripSeparator menuSeparator = new ToolStripSeparator();
        private readonly ToolStripMenuItem enableMaskMenuItem = new ToolStripMenuItem(Properties.Resources.FFTBarGraph_Show) { Checked = true, AutoSize = true, CheckOnClick = true };
        /// <summary>
        /// Set only when LoadFromXml finds markers. LoadObject checks it to keep those markers
        /// instead of the binary ones, then clears it, so it affects exactly one binary load.
        /// </summary>
        private bool markersLoaded;
        private UserDefinedMarkers userMarkers;
        private Marker activeMarker;
        private bool IsZoomed;
        private int selectionIndex;
        private Rectangle ZoomArea;
        private Rectangle UnzoomButtonArea;
        private Rectangle legendBounds;
        private Rectangle UpperLabelBounds;
        private Rectangle LowerLabelBounds;
        private Point DragStartPoint;
        private Point MarkerDragPoint;
        private OpenFileDialog? frequencyMaskOpenDialog;
        private bool IsZoomSelectionEnabled;
        private Rectangle zoomRectangle;
        private bool IsDraggingRange;
        private bool IsDraggingMarker;
        private Font AxisLabelFont = new Font(new FontFamily("Microsoft Sans Serif"), 9.25F, FontStyle.Bold, GraphicsUnit.Pixel);
        private Rectangle ClientBounds;
        private ToolStripMenuItem? contextMenuItem;
        private int hoverChannel = -1;
        private int hoverIndex = -1;
        private int PlotOffset;
        private int cachedLeftMargin;
        private bool IsDraggingPlot;
        private PlotLayout layout;
        private bool isDisposed;
        private bool zoomingAllowed;
        private string xAxisTitleText = string.Empty;
        private string yAxisTitleText = string.Empty;
        private string titleText = string.Empty;
        private bool virtualChannelsAllowed;
        private bool updatesAllowed;
        private bool lineDrawn;
        private RangeD accelRange = new RangeD(1, 27);
        private RangeD micRange = new RangeD(1, 27);
        private BorderStyle borderStyleValue = BorderStyle.FixedSingle;
        private int pageNumber;
        private int printHeightValue;
        private FrequencyMask? frequencyMaskValue;
        private bool boundBoxesActive;
        private bool harmonicTrailOn;
        private RangeD rangeXValue = new RangeD(1, 7);
        private RangeD horizontalRangeValue = new RangeD(1, 7);

        /// <summary>
        /// zoomInAndOutVisible decides whether the two cached bitmaps are created. When it is
        /// false, both readonly fields stay null for the life of the control.
        /// </summary>
        public FftLineGraph(bool zoomInAndOutVisible = true)
        {
            // With UserPaint and AllPaintingInWmPaint, the control draws everything itself during
            // WM_PAINT and skips the separate background erase. Combined with double buffering,
            // this avoids flicker on redraws.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            // Captured from Width and Height at construction time, before the control has been
            // sized by its parent.
            ClientBounds = new Rectangle(0, 0, Width, Height);

            // The family is disposed when the constructor returns; the three fonts built from it
            // are kept in readonly fields.
            using var fontFamily = new FontFamily("Microsoft Sans Serif");
            axisFont = new Font(fontFamily, 9.25F, FontStyle.Bold, GraphicsUnit.Pixel);
            axisFont2 = new Font(fontFamily, 9.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            boldFont = new Font(fontFamily, 9.25F, FontStyle.Bold, GraphicsUnit.Pixel);
            RecalculateLayout();
            CreateDefaultMarkers();
            SetHorizontalSpacing(10);
            UpdateVerticalLayout();
            UpdateVerticalLayout();
            UpdateHorizontalLayout();
            RebuildLabelFont();

            // Only this branch assigns the cached bitmaps, each built as a new Bitmap from the
            // image that the resources return.
            if (zoomInAndOutVisible)
            {
                CachedGridBitmap = new Bitmap(Properties.Images.GetBitmap31());
                CachedOverlayBitmap = new Bitmap(Properties.Images.GetBitmap32());
            }

            // Hides the vibration tooltip once the cursor leaves the control, so it does not
            // linger over other controls.
            MouseLeave += HideToolTipWhenCursorLeaves;
            CreateFrequencyMaskOpenDialog();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int HarmonicMarkerCount
        {
            // Reads through whatever userMarkers currently holds, so after a load this reports the
            // loaded harmonic marker's count.
            get => userMarkers.HarmonicMarker.DisplayHarmonics;
            set => userMarkers.HarmonicMarker.DisplayHarmonics = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowZooming
        {
            get => zoomingAllowed;
            set => zoomingAllowed = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string XAxisTitle
        {
            get => xAxisTitleText;
            set => xAxisTitleText = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string YAxisTitle
        {
            get => yAxisTitleText;
            set => yAxisTitleText = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title
        {
            get => titleText;
            set => titleText = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowVirtualChannels
        {
            get => virtualChannelsAllowed;
            set => virtualChannelsAllowed = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UpdateAllowed
        {
            get => updatesAllowed;
            set => updatesAllowed = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DrawLine
        {
            get => lineDrawn;
            set => lineDrawn = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD CurrentAccelDisplayRange
        {
            get => accelRange;
            set
            {
                // There is no equality check, so assigning the same range still resets channel
                // drawing.
                accelRange = value;
                ResetChannelDrawing();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD CurrentMicDisplayRange
        {
            get => micRange;
            set
            {
                // Like the accelerometer range, every assignment resets channel drawing, even when
                // the value is unchanged.
                micRange = value;
                ResetChannelDrawing();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyle BorderStyle
        {
            get => borderStyleValue;
            set
            {
                borderStyleValue = value;
                // The border comes from CreateParams, which is read when the window handle is
                // created. Recreating the handle is what makes the new style take effect; storing
                // the field alone would leave the old border.
                RecreateHandle();
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Page
        {
            get => pageNumber;
            set => pageNumber = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PrintHeight
        {
            get => printHeightValue;
            set => printHeightValue = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FrequencyMask? FrequencyMask
        {
            get => frequencyMaskValue;
            set
            {
                // Assigning the value already held does nothing, so the mask is not reset and no
                // repaint happens.
                if (frequencyMaskValue != value)
                {
                    frequencyMaskValue = value;
                    ResetFrequencyMask();
                    Invalidate();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ActivateBoundBoxes
        {
            get => boundBoxesActive;
            set => boundBoxesActive = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool HarmonicTrailActive
        {
            get => harmonicTrailOn;
            set => harmonicTrailOn = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD RangeX
        {
            get => rangeXValue;
            set => rangeXValue = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD HorizontalRange
        {
            get => horizontalRangeValue;
            set => horizontalRangeValue = value;
        }
        private UnitBase xAxisUnit = BrivaVik.Units.FrequencyBase.Instance;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public UnitBase XAxisDisplayUnit
        {
            get => xAxisUnit;
            set
            {
                if (xAxisUnit != value)
                {
                    xAxisUnit = value;
                    // A repaint is requested only when a mask is set; without a mask, a unit
                    // change just stores the new unit.
                    if (FrequencyMask != null)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// FixedSingle adds a bit to the window style, Fixed3D adds a bit to the extended style,
        /// and None leaves the base parameters untouched.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                switch (BorderStyle)
                {
                    case BorderStyle.FixedSingle:
                        createParams.Style |= 0x800000;
                        break;

                    case BorderStyle.Fixed3D:
                        createParams.ExStyle |= 0x200;
                        break;
                }

                return createParams;
            }
        }

        /// <summary>
        /// Builds and shows a modal prompt with one text box and OK/Cancel buttons, and returns the
        /// button's DialogResult. The ref value seeds the text box and receives its text
        /// afterwards.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            using var form = new Form();
            var label = new Label();
            var textBox = new TextBox();
            var buttonOk = new Button();
            var buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;

            buttonOk.Text = Properties.Resources.FftLineGraph_Ok;
            buttonCancel.Text = Properties.Resources.FftLineGraph_Cancel;
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            // SetBounds takes x, y, width and height in that order.
            label.SetBounds(61, 27, 431, 131);
            textBox.SetBounds(159, 126, 431, 27);
            buttonOk.SetBounds(512, 107, 252, 160);
            buttonCancel.SetBounds(234, 107, 252, 160);

            // AutoSize lets the label grow to fit its text, which the client-width calculation
            // below depends on.
            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(528, 307);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Runs after the controls are added so label.Right reflects the auto-sized label.
            // Example: a label ending at x=600 gives a width of 610, while a short label keeps the
            // minimum of 529.
            form.ClientSize = new Size(Math.Max(529, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter triggers OK and Esc triggers Cancel, so both keys close the dialog with the
            // matching result.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            var dialogResult = form.ShowDialog();
            // Written back whatever the result is, so a caller that cancels still gets the edited
            // text. Callers must check the returned DialogResult before trusting value.
            value = textBox.Text;

            label.Dispose();
            textBox.Dispose();
            buttonOk.Dispose();

            return dialogResult;
        }

        /// <summary>
        /// Each call inverts zoom-selection mode, so two calls restore the previous state.
        /// </summary>
        public void ToggleZoom()
        {
            IsZoomSelectionEnabled = !IsZoomSelectionEnabled;
        }

        #region XML File Handling

        public void SaveXml(XmlWriter w)
        {
            // Serializes the current marker set with XmlSerializer under the Markers element.
            XmlDocumentTools.WriteWithXmlSerializer(w, XmlElementFftLineGraphMarkers, userMarkers);
        }

        public void LoadFromXml(XmlNode? parent)
        {
            // With a null parent, or when no markers are read back, both userMarkers and
            // markersLoaded stay as they were.
            if (parent != null)
            {
                var userDefinedMarkers = XmlDocumentTools.ReadWithXmlSerializer<UserDefinedMarkers>(parent, XmlElementFftLineGraphMarkers);
                if (userDefinedMarkers != null)
                {
                    userMarkers = userDefinedMarkers;
                    markersLoaded = true;
                }
            }
        }

        public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
        {
            // Markers are written relative to the current plot area and an X axis built from
            // RangeX and the display unit. Loading uses the same kind of axis, so changing either
            // one between save and load alters how positions map back.
            LegacyMouseMoveMarker.Save(writer, layout.plotArea, new Axis(RangeX, XAxisDisplayUnit), userMarkers, filesToEmbed);

            // The mask goes into filesToEmbed rather than the writer, so it travels as an appended
            // file alongside the stream.
            StoreFrequencyMask(filesToEmbed);
        }

        public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
        {
            // Markers are read from the stream in every case, even when the XML markers will win,
            // so the stream is consumed the same way whichever source is kept.
            var markers = LegacyMouseMoveMarker.Load(reader, layout.plotArea, new Axis(RangeX, XAxisDisplayUnit), appendedFileDataReader);
            if (!markersLoaded)
            {
                userMarkers = markers;
            }

            // Cleared after use, so a later binary load with no preceding XML load takes its
            // markers from the stream.
            markersLoaded = false;
            // The mask is restored from the appended files, matching where Save stored it.
            LoadFrequencyMask(appendedFileDataReader);
        }

        #endregion XML File Handling
    }
}
