/*
 * A WinForms user control for setting up one measurement box. It lets the user pick an interface,
 * a sensor and a voltage range, tick three axis check boxes, set the sensor orientation and enter
 * free-text notes, and it shows a signal-quality meter. The owner passes six callbacks to the
 * constructor, and user-committed changes are reported through them together with BoxIndex; the
 * public property setters select combo items without calling them. Notes and orientation live in
 * the notes and sensorOrientation fields and are copied onto every SensorInput in the sensor list.
 * The axis check boxes follow the channel count, NvhMode and the selected interface and sensor.
 * Notes and orientation are edited in popup windows kept inside the main form, and the notes text
 * also appears in an owner-drawn tooltip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

/// <summary>
/// A single Noise & Vibration TriAxis channel configuration box (for hardware or reference signal).
/// </summary>
public partial class NVHBox : UserControl
{
    /// <summary>
    /// Each resource string is parsed into a CompositeFormat once, when the type is initialized; a
    /// resource that is not a valid composite format string makes type initialization fail with a
    /// FormatException.
    /// </summary>
    private static readonly CompositeFormat interfaceConnectionMessageIepeFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.NVHBox_InterfaceConnectionMessage_IEPE_Format);
    private static readonly CompositeFormat interfaceConnectionMessageThreeAxisFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.NVHBox_InterfaceConnectionMessage_ThreeAxis_Format);
    private static readonly CompositeFormat interfaceConnectionMessageGenericFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.NVHBox_InterfaceConnectionMessage_Generic_Format);
    private static readonly CompositeFormat orientationWithPlaceholderFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.NVHBox_OrientationWithPlaceholder);

    /// <summary>
    /// Owner callbacks; each receives the new value plus this control's BoxIndex so one handler can
    /// serve several boxes.
    /// </summary>
    private readonly Action<Interface, int> interfaceSelectedIndexChanged;
    private readonly Action<SensorInput, int> sensorSelectedIndexChanged;
    private readonly Action<IVoltageRange, int> voltageRangeSelectedIndexChanged;
    private readonly Action<string, int> sensorNotesChanged;
    private readonly Action<SensorOrientation, int> sensorOrientationChanged;
    /// <summary>
    /// Set by NotesToolTip_Popup and read by NotesToolTip_Draw, so the draw step lays text out the
    /// same way the popup step sized the tooltip.
    /// </summary>
    private bool notesFitToolTip;
    /// <summary>
    /// Guards UpdateNotesToolTip so the tooltip is shown once per stay over the label instead of on
    /// every mouse move.
    /// </summary>
    private bool isToolTipShown;
    private ToolTip notesToolTip;
    /// <summary>
    /// Defaults to vertical until the Sensor setter or the orientation popup replaces it.
    /// </summary>
    private SensorOrientationItem sensorOrientation = SensorOrientationItem.Create(SensorOrientation.Vertical);
    private string notes = string.Empty;
    /// <summary>
    /// Not readonly because UpdateAxisCheckBoxes clears it temporarily while it sets the boxes
    /// itself.
    /// </summary>
    private Action<Axis, bool, int> axisCheckBoxCheckedStateChanged;
    private NvhBoxOrientation orientationPopup;
    private NvhBoxNotes notesPopup;
    private bool isDisposed;
    private ScopeChannelIndex channelIndex;
    private bool channelDeterminedByUserInsertingBncPlusDevice;
    private int boxIndex;
    private bool isLessThan3Channels;
    private NvhBoxMode nvhMode;
    private bool areLabelsSwapped;
    private ILessThan3ChannelBehaviour lessThan3ChannelBehaviour;

    /// <summary>
    /// Initializes a new instance of the <see cref="NVHBox"/> control.
    /// </summary>
    /// <param name="axisCheckBoxCheckedStateChangedHandler">The axis check box checked state changed handler.</param>
    /// <param name="interfaceSelectedIndexChanged">The interface selected index changed.</param>
    /// <param name="sensorSelectedIndexChanged">The sensor selected index changed.</param>
    /// <param name="voltageRangeSelectedIndexChanged">The voltage range selected index changed.</param>
    /// <param name="sensorNotesChanged">The sensor notes changed.</param>
    /// <param name="sensorOrientationChanged">The sensor orientation changed.</param>
    public NVHBox(
        Action<Axis, bool, int> axisCheckBoxCheckedStateChangedHandler,
        Action<Interface, int> interfaceSelectedIndexChanged,
        Action<SensorInput, int> sensorSelectedIndexChanged,
        Action<IVoltageRange, int> voltageRangeSelectedIndexChanged,
        Action<string, int> sensorNotesChanged,
        Action<SensorOrientation, int> sensorOrientationChanged)
    {
        // Must run first, because the statements below read the designer-created controls.
        InitializeComponent();
        this.interfaceSelectedIndexChanged = interfaceSelectedIndexChanged;
        this.sensorSelectedIndexChanged = sensorSelectedIndexChanged;
        this.voltageRangeSelectedIndexChanged = voltageRangeSelectedIndexChanged;
        this.sensorNotesChanged = sensorNotesChanged;
        this.sensorOrientationChanged = sensorOrientationChanged;
        axisCheckBoxCheckedStateChanged = axisCheckBoxCheckedStateChangedHandler;
        // Default behaviour until SetIsLessThan3Channels supplies another one.
        LessThan3ChannelBehaviour = new InvertedChannelBehaviour();
        // Pins the notes label to its current height and 10 px wider than its current width, so
        // AutoSize cannot grow it with long notes; for example 190×60 becomes a fixed 200×60.
        var size = new Size(NotesLabel.Width + 10, NotesLabel.Height);
        NotesLabel.MinimumSize = size;
        NotesLabel.MaximumSize = size;
        NotesLabel.Paint += NotesLabel_Paint;
        ApplyLocalizedTexts();
        InitializeNotesToolTip();
    }

    /// <summary>
    /// Gets the interface.
    /// </summary>
    /// <value>
    /// The interface.
    /// </value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Interface Interface
    {
        // The cast returns null when nothing is selected.
        get => (Interface)InterfaceComboBox.SelectedItem;
        set
        {
            // Looks the item up by Name, so value may be a different instance from the list item.
            // SingleOrDefault throws if two items share the name and returns null if none match.
            var hardwareInterface = InterfaceComboBox.Items.Cast<Interface>().SingleOrDefault(i => i.Name == value.Name);
            // IndexOf(null) is -1, so an unknown name clears the selection instead of keeping the
            // old one.
            var iNewSelectedIndex = InterfaceComboBox.Items.IndexOf(hardwareInterface);
            if (hardwareInterface != null)
            {
                // The enabled axis states travel with value and are copied onto the list item,
                // because the getter later returns the list item.
                hardwareInterface.XyzAxesEnabledStates = value.XyzAxesEnabledStates;
            }
            InterfaceComboBox.SelectedIndex = iNewSelectedIndex;
            UpdateInterfaceConnectionMessage();
        }
    }

    /// <summary>
    /// Gets the sensor.
    /// </summary>
    /// <value>
    /// The sensor.
    /// </value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SensorInput Sensor
    {
        get => (SensorInput)SensorComboBox.SelectedItem;
        set
        {
            // Matched by Name like the interface; an unmatched name leaves the combo with index
            // -1.
            var sensor = SensorComboBox.Items.Cast<SensorInput>().SingleOrDefault(i => i.Name == value.Name);
            var iNewSelectedIndex = SensorComboBox.Items.IndexOf(sensor);
            SensorComboBox.SelectedIndex = iNewSelectedIndex;

            // Migrate notes & orientation when sensor changed
            notes = value.Notes;
            // The notes and orientation come from value, not from the list item, and are then
            // pushed onto every sensor in the list.
            sensorOrientation = SensorOrientationItem.Create(value.SensorOrientation);
            UpdateInterfaceConnectionMessage();
            ApplyNotesAndOrientationToSensors();
        }
    }

    /// <summary>
    /// Gets the voltage range.
    /// </summary>
    /// <value>
    /// The voltage range.
    /// </value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IVoltageRange VoltageRange
    {
        get => VoltageRangeComboBox.SelectedItem as IVoltageRange;
        set
        {
            // Single throws when no range, or more than one, has the same Index, so the ranges
            // must be loaded with SetAvailableVoltageRanges first.
            var range = VoltageRangeComboBox.Items.Cast<IVoltageRange>().Single(i => i.Index == value.Index);
            var iNewSelectedIndex = VoltageRangeComboBox.Items.IndexOf(range);
            VoltageRangeComboBox.SelectedIndex = iNewSelectedIndex;
            // UpdateSignalQualityRange reads Sensor, so a sensor has to be selected before this
            // setter runs.
            UpdateSignalQualityRange(range.Range);
        }
    }

    /// <summary>
    /// Gets or sets the index of the channel.
    /// </summary>
    /// <value>
    /// The index of the channel.
    /// </value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ScopeChannelIndex ChannelIndex
    {
        get => channelIndex;
        set => channelIndex = value;
    }

    /// <summary>
    /// Determines whether the channel is determined by the user inserting a bnc plus device into one of the available inputs on an nvh box.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ChannelDeterminedByUserInsertingBncPlusDevice
    {
        get => channelDeterminedByUserInsertingBncPlusDevice;
        set => channelDeterminedByUserInsertingBncPlusDevice = value;
    }

    /// <summary>
    /// Gets the index of this control on the Noise and Vibration setup user control.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int BoxIndex { get => boxIndex; set => boxIndex = value; }

    /// <summary>
    /// Gets a value indicating whether only one or two input devices are enabled in the hardware configuration.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IsLessThan3Channels
    {
        get => isLessThan3Channels;
        private set
        {
            // Every assignment, even an unchanged value, runs UpdateAxisControls.
            isLessThan3Channels = value;
            UpdateAxisControls();
        }
    }

    /// <summary>
    /// Gets us the Mode for the NVH box
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public NvhBoxMode NvhMode
    {
        get => nvhMode;
        set
        {
            nvhMode = value;
            // The sensor row is shown and the interface combo enabled only for modes other than
            // Noise and Both; for example Vibration shows them and Noise hides them.
            bool isVisible = value != NvhBoxMode.Noise && value != NvhBoxMode.Both;

            SensorComboBox.Visible = isVisible;
            SensorLabel.Visible = isVisible;
            InterfaceComboBox.Enabled = isVisible;
        }
    }

    private Velbebex.Windows.Forms.CancelableCheckBox XAxisCheckBox => xAxisCheckBox;

    private Velbebex.Windows.Forms.CancelableCheckBox YAxisCheckBox => yAxisCheckBox;

    private Velbebex.Windows.Forms.CancelableCheckBox ZAxisCheckBox => zAxisCheckBox;

    private Label XAxisLabel => xAxisLabel;

    private Label YAxisLabel => yAxisLabel;

    private Label ZAxisLabel => zAxisLabel;

    private ComboBox InterfaceComboBox => interfaceComboBox;

    private Label BoxLabel => boxLabel;

    private MelnoZa.Common.Controls.EqualiserControl SignalQualityIndicator => signalQualityIndicator;

    private GroupBox AxesGroupBox => axesGroupBox;

    private Label InterfaceConnectionLabel => interfaceConnectionLabel;

    private LinkLabel EditOrientationLinkLabel => editOrientationLinkLabel;

    private Label OrientationLabel => orientationLabel;

    private Label NotesTitleLabel => notesTitleLabel;

    private Label NotesLabel => notesLabel;

    private Velbebex.Windows.Forms.CancelableComboBox VoltageRangeComboBox => voltageRangeComboBox;

    private Label LocationLabel => locationLabel;

    private Label SensorLabel => sensorLabel;

    private Velbebex.Windows.Forms.CancelableComboBox SensorComboBox => sensorComboBox;

    private Label SensorNotAvailableLabel => sensorNotAvailableLabel;

    private bool AreLabelsSwapped
    {
        // Unlike the other flags, the setter returns early when the value does not change, so the
        // label texts are only rewritten on a real swap.
        get => areLabelsSwapped;
        set
        {
            if (areLabelsSwapped == value) { return; }
            areLabelsSwapped = value;
            UpdateBoxAndSensorLabels();
        }
    }

    private ILessThan3ChannelBehaviour LessThan3ChannelBehaviour
    {
        get => lessThan3ChannelBehaviour;
        set => lessThan3ChannelBehaviour = value;
    }

    /// <summary>
    /// Sets the available voltage ranges.
    /// </summary>
    /// <param name="availableRanges">The available ranges.</param>
    public void SetAvailableVoltageRanges(NoiseVibrationHarshness.Settings.VoltageRangesSource availableRanges)
    {
        // A null source sets DataSource to null and empties the bound list.
        VoltageRangeComboBox.DataSource = availableRanges?.GetVoltageRanges();
        // Items are shown by their Range property.
        VoltageRangeComboBox.DisplayMember = "Range";
    }

    /// <summary>
    /// Sets the is less that3 channels.
    /// </summary>
    /// <param name="isLessThan3Channels">if set to <c>true</c> [is less that3 channels].</param>
    /// <param name="lessThan3ChannelBehaviour">The less that3 channel behaviour.</param>
    public void SetIsLessThan3Channels(bool isLessThan3Channels, ILessThan3ChannelBehaviour lessThan3ChannelBehaviour)
    {
        // Set before the flag, because the flag's setter runs ValidateZAxis, which reads this
        // behaviour.
        LessThan3ChannelBehaviour = lessThan3ChannelBehaviour;
        IsLessThan3Channels = isLessThan3Channels;
    }

    /// <summary>
    /// Resets the history of the signal quality meter on this control.
    /// </summary>
    public void ResetOnScreenSignalQualityIndicator()
    {
        SignalQualityIndicator.ResetHistory();
    }

    /// <summary>
    /// Sets the signal quality meter to this reading.
    /// </summary>
    /// <param name="maxAmplitude">Maximum amplitude out of all three axis</param>
    public void SetSignalQuality(double maxAmplitude)
    {
        SignalQualityIndicator.Value = maxAmplitude;
    }

    /// <summary>
    /// isDisposed keeps the unsubscribing and disposing to a single pass however often Dispose is
    /// called.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            if (disposing)
            {
                components?.Dispose();
                if (Parent is not null)
                {
                    // Only the current Parent is unhooked, the one NVHBox_Load subscribed to if
                    // the parent has not changed since then.
                    Parent.MouseMove -= Parent_MouseMove;
                }
                Load -= NVHBox_Load;
                notesLabel.Paint -= NotesLabel_Paint;
                notesPopup?.Dispose();
                notesToolTip?.Dispose();
                orientationPopup?.Dispose();
            }
            isDisposed = true;
        }

        base.Dispose(disposing);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        // The "sensor not available" notice depends on base.Enabled, so it is recomputed on every
        // enabled change.
        UpdateSensorNotAvailableLabel();
        base.OnEnabledChanged(e);
    }

    /// <summary>
    /// Width in pixels; text up to 400 px wide counts as fitting in a tooltip.
    /// </summary>
    private static bool FitsInToolTip(int a) => a <= 400;

    /// <summary>
    /// Moves the top-left point a of a popup of size c up and left by however much of the popup
    /// sticks out of area b. For example a=(900,500), c=200×100 and b=(0,0,1000,560) intersect in
    /// 100×60, so a moves by (-100,-40) to (800,460). When the popup lies fully outside b the
    /// intersection is empty and a is returned unchanged; the shift only ever goes left and up.
    /// </summary>
    private static Point KeepInsideArea(Point a, Rectangle b, Size c)
    {
        var area = new Rectangle(a, c);
        var intersect = Rectangle.Intersect(area, b);
        if (!intersect.IsEmpty)
        {
            a.Offset(-(area.Width - intersect.Width), -(area.Height - intersect.Height));
        }
        return a;
    }

    // Manual Control Configuration
    private void ApplyLocalizedTexts()
    {
        // Texts are set in code rather than in the designer, and BoxLabel and SensorLabel start
        // out unswapped.
        NotesTitleLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Notes;
        BoxLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Box;
        NotesLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_ClickHereToAddNotes;
        EditOrientationLinkLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_EditOrientation;
        LocationLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Location;
        OrientationLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Orientation;
        SensorLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Sensor;
        SensorNotAvailableLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_OnlyAvailableOnFourChannelDevice;
    }

    private void UpdateBoxAndSensorLabels()
    {
        // When swapped, the upper selection row is captioned as the sensor and the lower one as
        // the box.
        if (AreLabelsSwapped)
        {
            BoxLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Sensor;
            SensorLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Box;
        }
        else
        {
            SensorLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Sensor;
            BoxLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_Box;
        }
    }

    private void NotesLabel_Paint(object a, PaintEventArgs b)
    {
        // Looks up Label's non-public instance field mouseIsDown by reflection and resets it to
        // false after every paint; if the running framework has no such field, the handler does
        // nothing.
        var field = typeof(Label).GetField("mouseIsDown", BindingFlags.NonPublic | BindingFlags.Instance);
        if (field == null)
        {
            return;
        }
        field.SetValue(NotesLabel, false);
    }

    private void InitializeNotesToolTip()
    {
        notesToolTip = new ToolTip();
        // Owner drawing makes the Popup and Draw handlers below do the sizing and text layout.
        notesToolTip.OwnerDraw = true;
        notesToolTip.IsBalloon = false;
        notesToolTip.Popup += NotesToolTip_Popup;
        notesToolTip.Draw += NotesToolTip_Draw;
        // The parent is only known once the control is loaded, so the MouseMove hookup waits for
        // Load.
        this.Load += NVHBox_Load;
    }

    private void NVHBox_Load(object a, EventArgs b)
    {
        var invokeOwner = base.Parent;
        if (invokeOwner != null)
        {
            // Removing before adding keeps a second Load from attaching the handler twice.
            invokeOwner.MouseMove -= Parent_MouseMove;
            invokeOwner.MouseMove += Parent_MouseMove;
        }
    }

    private void UpdateNotesToolTip(object a, MouseEventArgs b)
    {
        // sender may be any control that raised MouseMove, and the tooltip is placed on
        // ParentForm, so neither may be null.
        if (a == null || ParentForm == null)
        {
            return;
        }
        var sender = (Control)a;

        // The mouse point goes from the sender's coordinates to screen coordinates and then into
        // the notes label's client coordinates, so one containment test works whichever control
        // sent it.
        var pntTooltipLocationClient = NotesLabel.PointToClient(sender.PointToScreen(b.Location));
        if (NotesLabel.ClientRectangle.Contains(pntTooltipLocationClient))
        {
            // The tooltip is anchored 25 px right of and below the label's bottom-right corner and
            // then converted into ParentForm client coordinates for ToolTip.Show.
            var pntTooltipStart = NotesLabel.PointToScreen(new Point(NotesLabel.DisplayRectangle.Right + 25, NotesLabel.DisplayRectangle.Bottom + 25));
            if (!isToolTipShown)
            {
                notesToolTip.Show(NotesLabel.Text, ParentForm, ParentForm.PointToClient(pntTooltipStart));
                isToolTipShown = true;
            }
        }

        // Any point outside the label falls through and hides the tooltip and clears the flag, so
        // the next entry over the label shows it again.
        var rect = NotesLabel.ClientRectangle;
        if (rect.Contains(pntTooltipLocationClient))
        {
            return;
        }

        notesToolTip.Hide(ParentForm);
        notesToolTip.RemoveAll();
        isToolTipShown = false;
    }

    private void NotesToolTip_Popup(object a, PopupEventArgs b)
    {
        const int iBoxPadding = 10;
        // The text is measured with a fixed 9-point font; a width of 400 px or less keeps the
        // default height and adds 10 px of width, anything wider gets a fixed 400×400 box.
        using var fnt = new Font("Segoe UI", 9);
        var szText = TextRenderer.MeasureText(NotesLabel.Text, fnt);

        notesFitToolTip = FitsInToolTip(szText.Width);
        if (notesFitToolTip)
        {
            b.ToolTipSize = new Size(b.ToolTipSize.Width + iBoxPadding, b.ToolTipSize.Height);
        }
        else
        {
            b.ToolTipSize = new Size(400, 400);
        }
    }

    private void NotesToolTip_Draw(object a, DrawToolTipEventArgs b)
    {
        b.DrawBackground();
        b.DrawBorder();
        using var sftDevInfo = new StringFormat();
        // Text that fits is clipped to whole lines and trimmed at a character; wider text is
        // trimmed at a word inside the 400×400 box.
        if (notesFitToolTip)
        {
            sftDevInfo.FormatFlags = StringFormatFlags.LineLimit;
            sftDevInfo.Trimming = StringTrimming.Character;
        }
        else
        {
            sftDevInfo.Trimming = StringTrimming.Word;
        }
        sftDevInfo.LineAlignment = StringAlignment.Near;
        using var fnt = new Font("Sans-Serif", 9);
        b.Graphics.DrawString(b.ToolTipText, fnt, SystemBrushes.ActiveCaptionText, b.Bounds, sftDevInfo);
    }

    private void Parent_MouseMove(object a, MouseEventArgs b)
    {
        UpdateNotesToolTip(a, b);
    }

    private void ApplyNotesAndOrientationToSensors()
    {
        // Every item gets the same notes and orientation, so choosing another sensor later keeps
        // what the user entered.
        var sensors = SensorComboBox.Items.OfType<SensorInput>();
        foreach (var sensor in sensors)
        {
            sensor.Notes = notes;
            sensor.SensorOrientation = sensorOrientation.SensorOrientation;
        }
    }

    private void UpdateAxisCheckBoxes(bool a)
    {
        // With a false argument nothing happens.
        if (a)
        {
            // The owner callback is detached while the boxes are set from the interface, so
            // OnAxisCheckedChanged finds it null and does not report these changes; it is restored
            // afterwards.
            var invokeOwner = axisCheckBoxCheckedStateChanged;
            axisCheckBoxCheckedStateChanged = null;
            // Indexes 0, 1 and 2 are read as the X, Y and Z states.
            var states = Interface.XyzAxesEnabledStates;
            YAxisCheckBox.SetChecked(states[1]);
            ZAxisCheckBox.SetChecked(states[2]);
            XAxisCheckBox.SetChecked(states[0]);
            axisCheckBoxCheckedStateChanged = invokeOwner;
        }
    }

    private void UpdateAxisLabels(bool a, bool b)
    {
        // The second flag wins: both true gives the channel-name labels, only the first gives the
        // three-axis labels, and both false leaves the texts as they are.
        if (b)
        {
            // Looks up the names of the channels tied to this box's ChannelIndex; the first three
            // are used for X, Y and Z.
            var channelNames = ChannelIndexesNamesAndNumbers.ChannelNames(ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(ChannelIndex));
            XAxisLabel.Text = "X(w)" + channelNames[0] + NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.TriAxialNoMathsResult[0];
            YAxisLabel.Text = "X(w)" + channelNames[1] + NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.TriAxialNoMathsResult[1];
            ZAxisLabel.Text = "X(w)" + channelNames[2] + NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.TriAxialNoMathsResult[2];
        }
        else if (a)
        {
            XAxisLabel.Text = NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.ThreeAxisNoMathsResult[0];
            YAxisLabel.Text = NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.ThreeAxisNoMathsResult[1];
            ZAxisLabel.Text = NoiseVibrationHarshness.Settings.NvhChannelsConfigurationBehaviour.ThreeAxisNoMathsResult[2];
        }
    }

    private void UpdateAxisControls()
    {
        // Z is only validated outside triaxial mode, because triaxial mode keeps Z usable even
        // with fewer than three channels.
        if (!IsTriaxialMode())
        {
            ValidateZAxis();
        }
        // The order matters: validation may change the checks, and the enabled states and the
        // notice are computed from the result.
        UpdateZAxisEnabledState();
        UpdateAxisCheckBoxesEnabledState();
        UpdateSensorNotAvailableLabel();
    }

    private void ValidateZAxis()
    {
        // Z is cleared only when the behaviour asks for it, Z is checked and fewer than three
        // channels are available.
        if (LessThan3ChannelBehaviour.ValidateZAxis)
        {
            if (ZAxisCheckBox.Checked)
            {
                if (IsLessThan3Channels)
                {
                    ZAxisCheckBox.Checked = false;
                    // The count is read from the selected Interface after Z has been cleared; if
                    // it reports no enabled axes, X and Y are both checked so at least one axis
                    // stays on.
                    if (Interface.EnabledXyzAxesCount == 0)
                    {
                        XAxisCheckBox.Checked = true;
                        YAxisCheckBox.Checked = true;
                    }
                }
            }
        }
    }

    private void UpdateZAxisEnabledState()
    {
        var triaxial = IsTriaxialMode();
        var lblZAxis = ZAxisLabel;
        var cbxZAxis = ZAxisCheckBox;

        // Z stays usable in triaxial mode or with three or more channels; for example two channels
        // outside triaxial mode disable both the Z box and its label.
        var mode = triaxial || !IsLessThan3Channels;
        cbxZAxis.Enabled = mode;
        lblZAxis.Enabled = mode;
    }

    private void UpdateSensorNotAvailableLabel()
    {
        var lblSensorNotAvailable = SensorNotAvailableLabel;
        // The notice is shown only when all three hold: fewer than three channels, the control
        // enabled, and Vibration mode.
        if (IsLessThan3Channels && base.Enabled && NvhMode == NvhBoxMode.Vibration)
        {
            lblSensorNotAvailable.Visible = true;
        }
        else
        {
            lblSensorNotAvailable.Visible = false;
        }
    }

    private bool IsTriaxialMode()
    {
        // Triaxial needs both the interface and sensor combination to support it and Noise mode; a
        // supported pair in Vibration mode returns false.
        if (SensorInterface.IsTriaxialAvailable(Interface, Sensor))
        {
            return NvhMode == NvhBoxMode.Noise;
        }

        return false;
    }

    private bool IsThreeAxisMode()
    {
        // Three-axis needs a supporting interface and sensor pair and Vibration mode.
        if (SensorInterface.IsThreeAxisAvailable(Interface, Sensor))
        {
            return NvhMode == NvhBoxMode.Vibration;
        }
        return false;
    }

    private bool IsMultiAxisMode() => IsTriaxialMode() || IsThreeAxisMode();

    private void UpdateOrientationLabel()
    {
        // Fills the orientation's localized text into the resource format with the current
        // culture.
        OrientationLabel.Text = string.Format(CultureInfo.CurrentCulture, orientationWithPlaceholderFormat, sensorOrientation.LocalizedText);
    }

    private void UpdateSignalQualityRange(Velbebex.Numerics.NumericRange<double> a)
    {
        // Ordinary inputs use the range end directly as the meter maximum and the shared minimum
        // as the floor.
        if (!Sensor.IsBncPlusMicrophone)
        {
            SignalQualityIndicator.Min = NvhHardwareConfiguration.SignalQualityMinimum;
            SignalQualityIndicator.Max = a.End;
        }
        else
        {
            // For a BNC+ microphone both limits are treated as pascals and converted to volts
            // before being set on the meter.
            SignalQualityIndicator.Max = Velbebex.Automotive.DSP.SoundPressureConverter.ConvertPascalsToTa144Volts(a.End);
            SignalQualityIndicator.Min = Velbebex.Automotive.DSP.SoundPressureConverter.ConvertPascalsToTa144Volts(NvhHardwareConfiguration.SignalQualityMinimum);
        }
    }

    private void XAxisCheckBox_CheckedChanged(object a, EventArgs b) => OnAxisCheckedChanged(Axis.X, XAxisCheckBox.Checked);

    private void YAxisCheckBox_CheckedChanged(object a, EventArgs b) => OnAxisCheckedChanged(Axis.Y, YAxisCheckBox.Checked);

    private void ZAxisCheckBox_CheckedChanged(object a, EventArgs b) => OnAxisCheckedChanged(Axis.Z, ZAxisCheckBox.Checked);

    private void OnAxisCheckedChanged(Axis a, bool b)
    {
        // The enabled states are refreshed before the owner hears of the change, so the last
        // checked box is already locked when the owner reacts.
        UpdateAxisCheckBoxesEnabledState();
        // Copied to a local so the null check and the call use the same delegate; it is null while
        // UpdateAxisCheckBoxes sets the boxes.
        var invokeOwner = axisCheckBoxCheckedStateChanged;
        if (invokeOwner == null)
        {
            return;
        }
        invokeOwner(a, b, this.BoxIndex);
    }

    private void UpdateAxisCheckBoxesEnabledState()
    {
        // With fewer than three channels outside triaxial mode only X and Y form the group, and
        // Z's enabled state is left to UpdateZAxisEnabledState.
        var twoAxesOnly = IsLessThan3Channels && !IsTriaxialMode();
        CheckBox[] checkBoxes = twoAxesOnly ? new CheckBox[] { XAxisCheckBox, YAxisCheckBox } : new CheckBox[] { XAxisCheckBox, YAxisCheckBox, ZAxisCheckBox };

        // If exactly one box in the group is checked it is disabled so the user cannot clear the
        // last axis. For example only X checked disables X; checking Y gives a count of 2 and
        // enables both. Zero or several checks enable the whole group.
        if (checkBoxes.Count(i => i.Checked) == 1)
        {
            var checkedBoxes = checkBoxes.Where(i => i.Checked);
            foreach (var checkedBox in checkedBoxes)
            {
                checkedBox.Enabled = false;
            }
        }
        else
        {
            foreach (var checkBox in checkBoxes)
            {
                checkBox.Enabled = true;
            }
        }
    }

    private void InterfaceComboBox_SelectionChangeCommitted(object a, EventArgs b)
    {
        // Both selections must exist, because the owner and the connection message work with the
        // interface and sensor pair.
        if (InterfaceComboBox.SelectedItem == null || SensorComboBox.SelectedItem == null)
        {
            return;
        }
        // SelectionChangeCommitted is raised only for user selections, so the Interface and Sensor
        // setters never reach these callbacks.
        interfaceSelectedIndexChanged?.Invoke(Interface, BoxIndex);
        UpdateInterfaceConnectionMessage();
    }

    private void SensorComboBox_SelectionChangeCommitted(object a, EventArgs b)
    {
        if (InterfaceComboBox.SelectedItem == null || SensorComboBox.SelectedItem == null)
        {
            return;
        }
        sensorSelectedIndexChanged?.Invoke(Sensor, BoxIndex);
        UpdateInterfaceConnectionMessage();
    }

    private void EditOrientationLinkLabel_LinkClicked(object a, LinkLabelLinkClickedEventArgs b)
    {
        ShowOrientationPopup();
    }

    private void ShowOrientationPopup()
    {
        // Without a main form there is no area to keep the popup inside, so nothing is shown.
        if (HellCatHelp.MainForm == null)
        {
            return;
        }

        var orientations = SensorInterfaceManager.CreateSensorOrientationItems();

        // The link's top-right corner, taken in its parent panel's coordinates, is converted to
        // screen coordinates and then clamped into the main form's client area by KeepInsideArea.
        var linkControlLocation = new Point(EditOrientationLinkLabel.Right, EditOrientationLinkLabel.Top);
        // A new popup is created on every click and opens with the current orientation selected.
        orientationPopup = new NvhBoxOrientation(orientations, sensorOrientation.SensorOrientation);
        var startPonit = orientationFlowLayoutPanel.PointToScreen(linkControlLocation);
        var destinationFormDisplayArea = HellCatHelp.MainForm.RectangleToScreen(HellCatHelp.MainForm.ClientRectangle);
        var point = KeepInsideArea(startPonit, destinationFormDisplayArea, orientationPopup.Size);
        orientationPopup.OrientationChanged += OrientationPopup_OrientationChanged;
        orientationPopup.Deactivate += OrientationPopup_Deactivate;
        orientationPopup.Show(point);
    }

    private void OrientationPopup_Deactivate(object a, EventArgs b)
    {
        // The popup is only hidden on deactivation, so orientationPopup still refers to it until
        // the next click replaces it or the control is disposed.
        if (orientationPopup != null)
        {
            if (orientationPopup.Visible)
            {
                orientationPopup.Hide();
            }
        }
    }

    private void OrientationPopup_OrientationChanged(object a, EventArgs b)
    {
        if (a is not NvhBoxOrientation sender)
        {
            return;
        }

        var orientationItem = sender.Orientation;
        // The owner is told first; then the local state, every sensor item and the label text
        // follow the new orientation.
        sensorOrientationChanged?.Invoke(orientationItem, this.BoxIndex);
        sensorOrientation = SensorOrientationItem.Create(orientationItem);
        ApplyNotesAndOrientationToSensors();
        UpdateOrientationLabel();
    }

    private void NotesPopup_Deactivate(object a, EventArgs b)
    {
        // The owner is told about the notes once, when the popup loses focus, while
        // NotesPopup_TextChanged keeps the local state current on each edit.
        sensorNotesChanged?.Invoke(notes, this.BoxIndex);
        // Clearing ActiveControl moves focus away from the child controls before the popup goes
        // away.
        base.ActiveControl = null;
        CloseNotesPopup();
    }

    private void CloseNotesPopup()
    {
        if (notesPopup != null)
        {
            // Handlers are removed before disposal and the field is set to null, so a later call
            // does nothing.
            notesPopup.TextChanged -= NotesPopup_TextChanged;
            notesPopup.Deactivate -= NotesPopup_Deactivate;
            notesPopup?.Dispose();
            notesPopup = null;
        }
    }

    private void NotesPopup_TextChanged(object a, QuavoRix.EventTypes.SimpleValueChangedEventArgs<string> b)
    {
        // A null value becomes empty and surrounding whitespace is trimmed, so blank input shows
        // the placeholder again.
        var str = b.NewValue ?? string.Empty;
        notes = str.Trim();
        UpdateNotesLabel();
        ApplyNotesAndOrientationToSensors();
    }

    private void UpdateNotesLabel()
    {
        if (string.IsNullOrEmpty(notes))
        {
            // Empty notes show the gray "click here to add notes" prompt.
            NotesLabel.Text = NoiseVibrationHarshness.Properties.Resources.NVHBox_ClickHereToAddNotes;
            NotesLabel.ForeColor = Color.Gray;
        }
        else
        {
            // Environment.NewLine pairs are reduced to "\n" before display; ResetForeColor drops
            // the gray used for the prompt.
            NotesLabel.Text = notes.Replace(Environment.NewLine, "\n");
            NotesLabel.ResetForeColor();
        }
    }

    private void NotesLabel_MouseDown(object a, MouseEventArgs b)
    {
        ShowNotesPopup();
    }

    private void ShowNotesPopup()
    {
        // Any open notes popup is closed first, so at most one exists even when the main form is
        // missing and nothing new is shown.
        CloseNotesPopup();

        if (HellCatHelp.MainForm == null)
        {
            return;
        }
        notesPopup = new NvhBoxNotes(notes);
        // The label's top-left corner is converted to screen coordinates through its parent table
        // and clamped into the main form's client area like the orientation popup.
        var labelLocation = new Point(NotesLabel.Left, NotesLabel.Top);
        var startPonit = notesTableLayoutPanel.PointToScreen(labelLocation);
        var destinationFormDisplayArea = HellCatHelp.MainForm.RectangleToScreen(HellCatHelp.MainForm.ClientRectangle);
        var point = KeepInsideArea(startPonit, destinationFormDisplayArea, notesPopup.Size);
        notesPopup.TextChanged += NotesPopup_TextChanged;
        notesPopup.Deactivate += NotesPopup_Deactivate;
        notesPopup.Show(point);
    }

    private void VoltageRangeComboBox_SelectionChangeCommitted(object a, EventArgs b)
    {
        // The callback and the meter update are skipped when no range is selected.
        if (VoltageRange is not null)
        {
            voltageRangeSelectedIndexChanged?.Invoke(VoltageRange, this.BoxIndex);
            UpdateSignalQualityRange(VoltageRange.Range);
        }
    }

    private void SensorComboBox_UserIndexChangeConfirmation(object a, Velbebex.Windows.Forms.ComboBoxChangedCancelableEventArgs b)
    {
        // Cancel is the inverse of the warning's result: the change goes ahead only when
        // WarnUserThatChangingASettingWillClearData returns true.
        _ = VibrationAnalyser.WarnUserThatChangingASettingWillClearData() ? b.Cancel = false : b.Cancel = true;
    }

    private void VoltageRangeComboBox_UserIndexChangeConfirmation(object a, Velbebex.Windows.Forms.ComboBoxChangedCancelableEventArgs b)
    {
        _ = VibrationAnalyser.WarnUserThatChangingASettingWillClearData() ? b.Cancel = false : b.Cancel = true;
    }

    /// <summary>
    /// Axis check box changes by the user are confirmed with the same data-clearing warning as the
    /// sensor and voltage range combos.
    /// </summary>
    private void AxisCheckBox_UserCheckStateChangeConfirmation(object a, Velbebex.Windows.Forms.CheckBoxCheckedCancelEventArgs b)
    {
        _ = VibrationAnalyser.WarnUserThatChangingASettingWillClearData() ? b.Cancel = false : b.Cancel = true;
    }
}
