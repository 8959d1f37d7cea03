/*
 * Holds the view-models of several dialogs: device selection, about box, colour picker, channel
 * setup, probe mismatch and printing. The selection and confirmation dialogs share one pattern:
 * the confirming command runs an optional callback with the user's choice and then disposes the
 * view-model, while the cancel or keep command only disposes. Items carry their own changeable
 * state through SetProperty, and the owning dialog reads that state when a command runs. The print
 * model keeps a list of per-page print-outs, which Invalidate rebuilds from the current drawing
 * area, header and footer by asking PPS.Renderer for a graph image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>A device that the device selection offers: its variant and state, and the command that opens it.</summary>
    public sealed class DeviceItemViewModel : ViewModelBase
    {
        private DeviceInstanceState deviceState;

        public DeviceItemViewModel(string variant, bool isDemo, bool enabled, DeviceInstanceState state, Action<DeviceItemViewModel> open)
        {
            Variant = variant;
            IsDemo = isDemo;
            Enabled = enabled;
            deviceState = state;
            // A null open callback makes the command do nothing. The command can run when the
            // device is enabled or when it is the demo, so the demo can be opened even when it is
            // not enabled.
            OpenDevice = new RelayCommand(() => open?.Invoke(this), () => Enabled || IsDemo);
        }

        public string Variant { get; }

        public bool IsDemo { get; }

        public bool Enabled { get; }

        public DeviceInstanceState DeviceState
        {
            get => deviceState;
            set => SetProperty(ref deviceState, value);
        }

        public ICommand OpenDevice { get; }
    }

    /// <summary>Chooses the device to open: the devices found, and the demo device.</summary>
    public sealed class DeviceSelectionViewModel : ViewModelBase
    {
        private bool dialogOpen;
        private bool opening;

        public DeviceSelectionViewModel(IEnumerable<DeviceItemViewModel> devices)
        {
            Devices = new ObservableCollection<DeviceItemViewModel>(devices);
            CloseCommand = new RelayCommand(() =>
            {
                // DialogOpen is lowered before Dispose runs.
                DialogOpen = false;
                Dispose();
            });
        }

        public ObservableCollection<DeviceItemViewModel> Devices { get; }

        /// <summary>
        /// Stays null until Open runs.
        /// </summary>
        public DeviceItemViewModel OpenedDevice { get; private set; }

        public bool DialogOpen
        {
            get => dialogOpen;
            set => SetProperty(ref dialogOpen, value);
        }

        /// <summary>Whether a device is being opened (the list is then disabled).</summary>
        public bool Opening
        {
            get => opening;
            set => SetProperty(ref opening, value);
        }

        public ICommand CloseCommand { get; }

        /// <summary>Opens <paramref name="device" /> and closes the dialog.</summary>
        public void Open(DeviceItemViewModel device)
        {
            // Marks the device as opened and records it in OpenedDevice before closing, so the
            // caller can read the choice after the dialog has gone. Opening is raised and lowered
            // within this one call.
            Opening = true;
            device.DeviceState = DeviceInstanceState.Opened;
            OpenedDevice = device;
            Opening = false;
            CloseCommand.Execute(null);
        }
    }

    /// <summary>The versions and dates of the connected device and of the software.</summary>
    public sealed class AboutBoxViewModel : ViewModelBase
    {
        public string DeviceModel { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string DriverVersion { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string FpgaVersion { get; set; } = string.Empty;
        public string FpgaVersion2 { get; set; } = string.Empty;
        public string FrontPanelFirmwareVersion { get; set; } = string.Empty;
        public string HardwareVersion { get; set; } = string.Empty;
        public string CalibrationDate { get; set; } = string.Empty;
        public DateTime? AdjustmentDate { get; set; }
        public string USBVersion { get; set; } = string.Empty;
        public string Port { get; set; } = string.Empty;
        public bool IsUSBPort { get; set; }
        public bool Connected { get; set; }

        /// <summary>Whether a device is connected, so that its details are shown.</summary>
        public bool HasExtendedInfo => Connected;

        /// <summary>
        /// Read once, at construction, from the entry assembly's version; empty when there is no
        /// entry assembly or no version.
        /// </summary>
        public string SoftwareVersion { get; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
    }
}

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>The colour being chosen.</summary>
    public sealed class ColorViewModel : ViewModelBase
    {
        private Color color;

        public ColorViewModel(Color color)
        {
            this.color = color;
        }

        public Color Color
        {
            get => color;
            set => SetProperty(ref color, value);
        }
    }
}

namespace Velbebex.ViewModels.Dialogs.ChannelSetup
{
    /// <summary>One channel of the channel setup: enabled or not, with its name.</summary>
    public sealed class ChannelItemViewModel : ViewModelBase
    {
        private bool enabled;

        public ChannelItemViewModel(string name, bool enabled)
        {
            Name = name;
            this.enabled = enabled;
        }

        public string Name { get; }

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }
    }

    /// <summary>Chooses the channels to use; OK applies them, Cancel leaves them as they were.</summary>
    public sealed class ChannelSetupViewModel : ViewModelBase
    {
        public ChannelSetupViewModel(IEnumerable<ChannelItemViewModel> channels, Action<IReadOnlyList<string>> apply)
        {
            Channels = new ObservableCollection<ChannelItemViewModel>(channels);
            Ok = new RelayCommand(() =>
            {
                // The names of the enabled channels are copied into a list, in collection order,
                // before Dispose. Example: A on, B off and C on gives A, C. A null apply skips the
                // callback, but the dialog is still disposed.
                apply?.Invoke(Channels.Where(c => c.Enabled).Select(c => c.Name).ToList());
                Dispose();
            });
            // Cancel disposes without calling apply.
            Cancel = new RelayCommand(Dispose);
        }

        public ObservableCollection<ChannelItemViewModel> Channels { get; }

        public ICommand Ok { get; }

        public ICommand Cancel { get; }
    }
}

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    using Velbebex.GarraRio.Reactive.Probes;

    /// <summary>A channel whose probe differs from the one the settings expect.</summary>
    public sealed class ProbeMismatchItemViewModel : ViewModelBase
    {
        public ProbeMismatchItemViewModel(string channel, string expectedProbe, string connectedProbe, ProbeMatchItemState state)
        {
            Channel = channel;
            ExpectedProbe = expectedProbe;
            ConnectedProbe = connectedProbe;
            State = state;
        }

        public string Channel { get; }
        public string ExpectedProbe { get; }
        public string ConnectedProbe { get; }
        public ProbeMatchItemState State { get; }

        private int popupCloseEventSource;

        /// <summary>Changes when the probe popup of this item is to close (the item was resolved).</summary>
        public int PopupCloseEventSource
        {
            get => popupCloseEventSource;
            private set => SetProperty(ref popupCloseEventSource, value);
        }

        /// <summary>
        /// Only the change matters: each call gives a new number that a binding can react to. Past
        /// int.MaxValue the value wraps in an unchecked context and still changes.
        /// </summary>
        public void ClosePopup() => PopupCloseEventSource++;
    }

    /// <summary>Tells the probes that do not match and lets the user keep the settings or take the probes.</summary>
    public sealed class ProbeMismatchDialogViewModel : ViewModelBase
    {
        public ProbeMismatchDialogViewModel(IEnumerable<ProbeMismatchItemViewModel> items, Action useConnectedProbes)
        {
            Items = new ObservableCollection<ProbeMismatchItemViewModel>(items);
            UseConnectedProbes = new RelayCommand(() =>
            {
                // The callback runs before Dispose; KeepSettings below only disposes.
                useConnectedProbes?.Invoke();
                Dispose();
            });
            KeepSettings = new RelayCommand(Dispose);
        }

        public ObservableCollection<ProbeMismatchItemViewModel> Items { get; }

        public ICommand UseConnectedProbes { get; }

        public ICommand KeepSettings { get; }
    }
}

namespace Velbebex.GarraRio.Reactive.Probes
{
    /// <summary>How a connected probe compares with the probe the settings expect.</summary>
    public enum ProbeMatchItemState
    {
        NoProbeConnected,
        NoProbeUsed,
        Matching,
        Matched,
        NotFound,
        Incompatible,
        MisMatch,
        MismatchWarning,
        NoMisMatch,
        NewProbe,
        ManualOverride
    }
}

namespace Velbebex.Common.Types.Printing
{
    /// <summary>The images at the top of a printed page.</summary>
    public sealed class PrintHeaderComponents
    {
        public PrintHeaderComponents(IImage leftLogo, IImage rightLogo)
        {
            LeftLogo = leftLogo;
            RightLogo = rightLogo;
        }

        public IImage LeftLogo { get; }

        public IImage RightLogo { get; }
    }

    /// <summary>The texts at the bottom of a printed page.</summary>
    public sealed class PrintFooterComponents
    {
        public PrintFooterComponents(DateTime timestamp, string software, string page, string web, string version, string device)
        {
            Timestamp = timestamp;
            Software = software;
            Page = page;
            Web = web;
            Version = version;
            Device = device;
        }

        public DateTime Timestamp { get; }
        public string Software { get; }
        public string Page { get; }
        public string Web { get; }
        public string Version { get; }
        public string Device { get; }
    }
}

namespace Velbebex.ViewModels.Dialogs.Printing
{
    using Velbebex.Common.Types.Printing;

    /// <summary>One printed page: the graph drawn for the page, where it goes, and the header and footer.</summary>
    public sealed class PrintOutViewModel : ViewModelBase
    {
        public PrintOutViewModel(IImage graph, SizeF pageBounds, PointF originPoint, int pageNumber, PrintHeaderComponents header, PrintFooterComponents footer)
        {
            Graph = graph;
            PageBounds = pageBounds;
            OriginPoint = originPoint;
            PageNumber = pageNumber;
            Header = header;
            Footer = footer;
        }

        public IImage Graph { get; }

        public SizeF PageBounds { get; }

        public PointF OriginPoint { get; }

        public int PageNumber { get; }

        public PrintHeaderComponents Header { get; }

        public PrintFooterComponents Footer { get; }

        /// <summary>
        /// Empty when there is no footer. Example: Software S, Version 7, Device D, Page "Page" and
        /// page 2 give "S  7  D  &lt;short date and time&gt;  Page 2". The g format follows the
        /// current culture.
        /// </summary>
        public string FooterText => Footer == null ? string.Empty : $"{Footer.Software}  {Footer.Version}  {Footer.Device}  {Footer.Timestamp:g}  {Footer.Page} {PageNumber}";
    }

    /// <summary>
    ///     The print dialog's model: the page size and orientation, and one print-out per page with the graph
    ///     drawn by the back end for the page's drawing area.
    /// </summary>
    public sealed class PrintCallerViewModel : ViewModelBase
    {
        private readonly PPS.Application application;
        /// <summary>
        /// The default page size. The default drawing area on the next line sits 48 units in from
        /// each edge of it, since 48 + 698 + 48 = 794 and 48 + 1027 + 48 = 1123.
        /// </summary>
        private SizeF pageSize = new SizeF(794, 1123);
        private RectangleF drawArea = new RectangleF(48, 48, 698, 1027);
        private bool isLandscape;
        private PrintHeaderComponents header;
        private PrintFooterComponents footer;

        public PrintCallerViewModel(PPS.Application application, string deviceSerial = "", string deviceVariant = "Demo")
        {
            this.application = application;
            DeviceSerial = deviceSerial;
            DeviceVariant = deviceVariant;
            // The header is stored without redrawing and takes effect at the next Invalidate,
            // while the footer command below redraws at once.
            SetHeader = new RelayCommand<PrintHeaderComponents>(h => header = h);
            SetFooter = new RelayCommand<PrintFooterComponents>(f =>
            {
                footer = f;
                Invalidate();
            });
            // The orientation commands only flip IsLandscape; they do not redraw the pages.
            SetLandscape = new RelayCommand(() => IsLandscape = true);
            SetPortrait = new RelayCommand(() => IsLandscape = false);
            Cancel = new RelayCommand(Dispose);
        }

        public string DeviceSerial { get; }

        public string DeviceVariant { get; }

        /// <summary>
        /// Captured when the model is built, not when the page is printed.
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.Now;

        public SizeF PageSize
        {
            get => pageSize;
            set => SetProperty(ref pageSize, value);
        }

        /// <summary>The printable area of a page (device-independent units).</summary>
        public RectangleF DrawArea
        {
            get => drawArea;
            set
            {
                // Redraws only when SetProperty reports a new value, so assigning the same
                // rectangle again does nothing more.
                if (SetProperty(ref drawArea, value))
                    Invalidate();
            }
        }

        public bool IsLandscape
        {
            get => isLandscape;
            set => SetProperty(ref isLandscape, value);
        }

        /// <summary>
        /// Fixed at 1, so Invalidate builds one print-out.
        /// </summary>
        public int PageCount { get; } = 1;

        public ObservableCollection<PrintOutViewModel> PrintOut { get; } = new ObservableCollection<PrintOutViewModel>();

        public ICommand SetHeader { get; }

        public ICommand SetFooter { get; }

        public ICommand SetLandscape { get; }

        public ICommand SetPortrait { get; }

        public ICommand Cancel { get; }

        /// <summary>Draws the pages again for the current page size and drawing area.</summary>
        public void Invalidate()
        {
            // After disposal the print-out list is left untouched.
            if (IsDisposed)
                return;

            // The list is cleared and rebuilt, so each print-out reflects the header, footer and
            // area as they are at this call.
            PrintOut.Clear();
            for (var page = 1; page <= PageCount; page++)
            {
                // Sizes are truncated to whole units and kept at 1 or more. Example: the default
                // 698 by 1027 area gives a 698 by 513 graph, half the area's height. An area 1
                // unit high gives 0 after halving, which is raised to 1.
                var width = Math.Max(1, (int)drawArea.Width);
                var height = Math.Max(1, (int)(drawArea.Height / 2));
                // Every page gets the same page size, the area's top-left corner as origin, and
                // the stored header and footer, either of which may still be null.
                PrintOut.Add(new PrintOutViewModel(PPS.Renderer.RenderMachine(application, width, height), pageSize, drawArea.Location, page, header, footer));
            }
        }
    }
}
