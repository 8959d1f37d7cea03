/*
 * Shows a print preview for a print-out view model and sends it to a chosen Windows print queue.
 * When a PrintCallerViewModel becomes the DataContext, the view wires its disposal, orientation
 * and print-out collection to handlers. On load it lists the printers and selects the default one;
 * each chosen printer is probed in the background before it replaces PrinterSettings.PrinterName.
 * Once the print-out count equals the view model's page count, LoadCollection builds one FixedPage
 * per print-out for the viewer. Orientation changes and printer property edits recompute the page
 * size and margins, which Print reuses to size the paginator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Converters;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Messaging;
using Velbebex.Common.Types.Printing;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Resources;
using Velbebex.Services.Analytics;
using Velbebex.ViewModels.Dialogs.Printing;
using Disposable = System.Reactive.Disposables.Disposable;
using Size = System.Windows.Size;
using SizeF = Velbebex.Common.Types.Drawing.SizeF;

namespace GarraRio.Wpf.Dialogs.Printing
{
    /// <summary>
    /// Interaction logic for PrintCallerView.xaml
    /// </summary>
    internal sealed partial class PrintCallerView : IDisposable
    {
        #region Fields

        /// <summary>
        /// Converts inches to WPF device-independent units and back. Page sizes and bounds are kept
        /// in inches and are multiplied by this only when handed to WPF or the view model.
        /// </summary>
        private const double DipsPerInch = 96.0;
        /// <summary>
        /// PrinterSettings paper sizes are in hundredths of an inch, so dividing by this gives
        /// inches.
        /// </summary>
        private const double HundredthsPerInch = 100.0;

        private readonly ISynchronizer _synchronizer;
        private readonly Localizer _localizer;
        /// <summary>
        /// Assigned only in OnDataContextChanged. Most handlers dereference it, so they assume a
        /// PrintCallerViewModel has already been set as DataContext.
        /// </summary>
        private PrintCallerViewModel _printViewModel;
        /// <summary>
        /// Collects event unsubscriptions, subscriptions and print queue disposals. It is disposed
        /// both by OnUnloaded and by Dispose, and its IsDisposed flag is what makes Dispose return
        /// early.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        /// <summary>
        /// Holds the selected printer name, orientation and device mode. Page size and margin
        /// calculations read from it rather than from the WPF print ticket.
        /// </summary>
        private readonly PrinterSettings _printerSettings;
        /// <summary>
        /// Guards ShowPrinterPropertiesDialog against being entered again while the native
        /// properties dialog is still being prepared or shown.
        /// </summary>
        private bool miniDialogRunning;
        /// <summary>
        /// Full names of printers that passed ProbePrinter. It doubles as a cache that skips later
        /// probes and as the gate OnIsLandscapeChanged checks before touching page settings.
        /// </summary>
        private readonly IList<string> _miniDialogPrinterPass;
        /// <summary>
        /// Cached PrintDialog created by the first PrepareDialog call and reused afterwards. Print
        /// and UpdatePageLayout hide it behind a local variable of the same name.
        /// </summary>
        private PrintDialog dialog;
        /// <summary>
        /// Replaced with a new instance on every LoadCollection call and assigned to the viewer.
        /// </summary>
        public FixedDocument PrintDocument;
        private readonly IMessageService _messageService;
        private readonly ObservableCollection<PrintQueue> _printers;

        #endregion

        #region Constructors

        public PrintCallerView()
        {
            _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            _localizer = VelbebexIoC.Default.Resolve<Localizer>();

            _disposables = new CompositeDisposable();

            _printerSettings = new PrinterSettings();

            _miniDialogPrinterPass = new List<string>();

            // MessageService
            _messageService = VelbebexIoC.Default.Resolve<IMessageService>();

            _printers = new ObservableCollection<PrintQueue>();

            InitializeComponent();

            // Runs after InitializeComponent because UpdateViewerLayout touches Viewer. If there
            // is no main window, the size is 0 by 0.
            UpdateViewerLayoutFromParent();

            this.DataContextChanged += OnDataContextChanged;
            _disposables.Add(Disposable.Create(() => this.DataContextChanged -= OnDataContextChanged));

            // Parent's size changed monitor
            var parent = Application.Current?.MainWindow;
            // Keeps the preview at a fixed fraction of the main window as it is resized. The
            // matching unsubscription is registered so that disposing _disposables detaches it.
            parent.SizeChanged += OnParentSizeChanged;
            _disposables.Add(Disposable.Create(() => parent.SizeChanged -= OnParentSizeChanged));

            btnPrint.LabelResourceId = @"Word.Print";
        }

        #endregion

        #region Public methods

        public void Dispose()
        {
            // OnUnloaded also disposes _disposables, so once the view has unloaded this call does
            // nothing.
            if (_disposables.IsDisposed) return;

            // Focus is cleared from the viewer before the view model and resources are released.
            Viewer.Focusable = false;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(Viewer), null);
            Keyboard.ClearFocus();

            _printViewModel.PrintOut.CollectionChanged -= OnPrintOutCollectionChanged;
            _printViewModel?.Dispose();
            _disposables.Dispose();

            if (Printers != null)
            {
                // Queues added by LoadPrinters are also disposed through _disposables. This loop
                // covers the ones still in the list.
                foreach (var printer in Printers) printer.Dispose();
            }

            this.Loaded -= OnLoaded;
            this.Unloaded -= OnUnloaded;
            this.DataContextChanged -= OnDataContextChanged;

            var parent = Application.Current?.MainWindow;
            parent.SizeChanged -= OnParentSizeChanged;
        }

        #endregion

        public ObservableCollection<PrintQueue> Printers => _printers;

        public PrintQueue SelectedPrinter
        {
            get => (PrintQueue)GetValue(SelectedPrinterProperty);
            set => SetValue(SelectedPrinterProperty, value);
        }
        /// <summary>
        /// Changing this property, whether from the UI or from UpdatePrinter restoring a previous
        /// printer, runs OnSelectedPrinterChanged and so UpdatePrinter.
        /// </summary>
        public static DependencyProperty SelectedPrinterProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.SelectedPrinter),
                typeof(PrintQueue), typeof(PrintCallerView),
                new FrameworkPropertyMetadata(OnSelectedPrinterChanged));

        /// <summary>
        /// Set to 80% of the main window's width by UpdateViewerLayout.
        /// </summary>
        public int GridWidth
        {
            get => (int)GetValue(GridWidthProperty);
            set => SetValue(GridWidthProperty, value);
        }
        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.GridWidth),
                typeof(int), typeof(PrintCallerView),
                new PropertyMetadata(0));

        /// <summary>
        /// Set to 80% of the main window's height by UpdateViewerLayout.
        /// </summary>
        public int GridHeight
        {
            get => (int)GetValue(GridHeightProperty);
            set => SetValue(GridHeightProperty, value);
        }
        public static readonly DependencyProperty GridHeightProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.GridHeight),
                typeof(int), typeof(PrintCallerView),
                new PropertyMetadata(0));

        #region Event handlers

        /// <summary>
        /// Printers are enumerated each time the view loads. LoadPrinters drops the earlier list
        /// and the probe cache first.
        /// </summary>
        private void OnLoaded(object o, RoutedEventArgs args)
        {
            LoadPrinters();
        }

        /// <summary>
        /// Any DataContext that is not a PrintCallerViewModel is ignored and leaves the previous
        /// view model in place.
        /// </summary>
        private void OnDataContextChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            if (!(args.NewValue is PrintCallerViewModel viewModel)) return;

            this._printViewModel = viewModel;

            // When the view model starts disposing, the view disposes itself on the main
            // scheduler, since Dispose touches focus and UI elements.
            _disposables.Add(
                viewModel.WhenDisposing
                    .ObserveOn(_synchronizer.MainScheduler)
                    .Subscribe(x => this.Dispose())
            );
            // Keeps PrinterSettings in step when the view model's IsLandscape changes.
            // OnIsLandscapeChanged ignores changes until the selected printer has passed a probe.
            _disposables.Add(
                viewModel.AttachMethodUp(() => _printViewModel.IsLandscape, OnIsLandscapeChanged)
            );

            // Register common handlers
            viewModel.PrintOut.CollectionChanged += OnPrintOutCollectionChanged;
            _disposables.Add(Disposable.Create(() => _printViewModel.PrintOut.CollectionChanged -= OnPrintOutCollectionChanged));

            // Header and footer are pushed before Invalidate, so the regenerated print-outs can
            // include them.
            SetHeader();
            SetFooter();

            // Loaded is hooked here rather than in the constructor, so printers are enumerated
            // only after a view model is present.
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;

            // Asks the view model to regenerate its print-outs. Their arrival in PrintOut is what
            // eventually triggers LoadCollection.
            viewModel.Invalidate();
        }

        private void OnUnloaded(object o, RoutedEventArgs args)
        {
            // Disposing here detaches the parent size handler and releases enumerated print queues
            // as soon as the view leaves the tree.
            _disposables.Dispose();

            _printViewModel.PrintOut.CollectionChanged -= OnPrintOutCollectionChanged;
            this.Unloaded -= OnUnloaded;
        }

        private void OnParentSizeChanged(object o, SizeChangedEventArgs args) => UpdateViewerLayout(args.NewSize);

        /// <summary>
        /// A null or non-PrintQueue value leaves PrinterSettings unchanged.
        /// </summary>
        private static void OnSelectedPrinterChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (!(o is PrintCallerView view)) return;

            // Verify
            if (!(args.NewValue is PrintQueue printer)) return;
            var printerFullName = printer.FullName;

            // Update ViewModel
            view.UpdatePrinter(printerFullName);
        }

        #endregion

        #region Log page

        /// <summary>
        /// Rebuilds the whole preview from the view model's print-outs. The new document goes to
        /// the viewer before its pages are added, and every page is added in PrintOut order.
        /// </summary>
        private void LoadCollection()
        {
            PrintDocument = new FixedDocument();

            Viewer.Document = PrintDocument;

            PrintOutViewModel[] printOuts = _printViewModel.PrintOut.ToArray();

            for (int index = 0; index < printOuts.Length; index++)
            {
                // Each print-out view supplies its own page size and printable area, so pages in
                // one document can differ in size.
                var viewer = new PrintOutView(printOuts[index]);
                double pageWidth = viewer.PageSize.Width;
                double pageHeight = viewer.PageSize.Height;

                var grid = new Grid();
                grid.Children.Add(viewer);

                // ContentBox and BleedBox both use the print-out's printable area.
                Rect drawArea = viewer.PrintArea;

                var printpage = new FixedPage
                {
                    ContentBox = drawArea,
                    BleedBox = drawArea,
                    Width = pageWidth,
                    Height = pageHeight
                };
                printpage.Children.Add(grid);

                // The grid is bound to the page's Width and Height so the hosted print-out view
                // fills the whole FixedPage.
                var bindingWidth = new Binding(nameof(FixedPage.Width)) { Source = printpage };
                var bindingHeight = new Binding(nameof(FixedPage.Height)) { Source = printpage };
                grid.SetBinding(FrameworkElement.WidthProperty, bindingWidth);
                grid.SetBinding(FrameworkElement.HeightProperty, bindingHeight);

                var pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(printpage);

                PrintDocument.Pages.Add(pageContent);

                // Called once per page, so the viewer refits after each page is added.
                Viewer.FitToHeight();
            }
        }

        #endregion

        #region Printers

        /// <summary>
        /// Rebuilds the printer list from scratch. Disposing the old queues and clearing the probe
        /// cache means every printer is probed again after a reload.
        /// </summary>
        private void LoadPrinters()
        {
            foreach (var printer in _printers) printer.Dispose();
            _printers.Clear();
            this._miniDialogPrinterPass.Clear();

            using (var server = new PrintServer()) 
            {
                // Only the Name property is requested for each queue, and local and connected
                // queues are both included.
                var queues =
                    server.GetPrintQueues(
                        new[] { PrintQueueIndexedProperty.Name },
                        new[] {
                            EnumeratedPrintQueueTypes.Local,
                            EnumeratedPrintQueueTypes.Connections
                        });
                // Sorted by name so the list order does not depend on the spooler's order.
                foreach (var printer in queues.OrderBy(queue => queue.Name))
                {
                    _printers.Add(printer);
                    // The Unloaded handler may already have disposed _disposables. Adding to a
                    // disposed CompositeDisposable would dispose the new queue at once, so the
                    // registration is skipped instead.
                    if (!_disposables.IsDisposed) _disposables.Add(Disposable.Create(() => printer.Dispose()));
                }

                if (_printers.Count <= 0) return;

                // The default queue is matched by Name, not FullName. If no default is found,
                // nothing is selected and no printer is applied.
                int printerSelected = _printers.Select(p => p.Name).ToList().IndexOf(LocalPrintServer.GetDefaultPrintQueue().Name);

                if (printerSelected < 0) return;

                PrinterSelection.SelectedIndex = printerSelected;
                PrinterSelection.ScrollIntoView(PrinterSelection.SelectedItem);
                // UpdatePrinter is called directly with the selected queue's full name, so the
                // default printer is probed and applied even if the selection change raises no
                // property change.
                UpdatePrinter(SelectedPrinter?.FullName);
            }
        }

        /// <summary>
        /// A name that fails the probe is removed from the list with an error message, and the
        /// selection goes back to the printer matching PrinterSettings.PrinterName. That
        /// reassignment re-enters here through OnSelectedPrinterChanged, and it returns early
        /// because the name already matches.
        /// </summary>
        private void UpdatePrinter(string printerName)
        {
            string currentPrinterName = _printerSettings.PrinterName;

            if (!ProbePrinter(printerName))
            {
                var currentPrinter = Printers.FirstOrDefault(p => p.FullName.Equals(currentPrinterName));
                var failedPrinter = Printers.FirstOrDefault(p => p.FullName.Equals(printerName));

                if (failedPrinter != null)
                {
                    Printers.Remove(failedPrinter);
                    _messageService.ShowMessage(MessageType.Error,
                        string.Format(ResourceProvider.GetResourceString(@"Printing.PrinterUnavailable"), printerName));
                }

                // The revert happens only when the old printer is still in the list and is not the
                // one that just failed.
                if (currentPrinter != null && !currentPrinter.Equals(failedPrinter))
                {
                    SelectedPrinter = currentPrinter;
                }

                return;
            }

            // Re-selecting the printer already in PrinterSettings leaves the settings and layout
            // untouched.
            if (currentPrinterName.Equals(printerName)) return;

            _printerSettings.PrinterName = printerName ?? string.Empty;
            // After the switch, the new printer's default orientation is pushed back through
            // OnIsLandscapeChanged, which also updates the view model and recomputes the page
            // layout.
            OnIsLandscapeChanged(_printerSettings.DefaultPageSettings.Landscape);
        }

        /// <summary>
        /// Returns true only for printers whose capabilities can be read. A null or empty name is
        /// rejected without probing, and cached passes skip the spooler call.
        /// </summary>
        private bool ProbePrinter(string printerName)
        {
            if (string.IsNullOrEmpty(printerName)) return false;

            if (_miniDialogPrinterPass.Contains(printerName)) return true;

            var probeTask = new TaskCompletionSource<bool>();

            _synchronizer.InvokeInBackground(() =>
            {
                using (var server = new PrintServer())
                {
                    var queues =
                        server.GetPrintQueues(
                            new[] {
                                EnumeratedPrintQueueTypes.Local,
                                EnumeratedPrintQueueTypes.Connections
                            });
                    // The queue is found by FullName among the local and connected queues.
                    var queue = queues.First(q => q.FullName == printerName);

                    try
                    {
                        queue.GetPrintCapabilities();
                        probeTask.SetResult(true);
                    }
                    catch (PrintQueueException)
                    {
                        // Only PrintQueueException is turned into a false result here.
                        probeTask.SetResult(false);
                    }
                }
            });

            // Waits at most 32 milliseconds, since 1 << 5 is 32. A probe still running after that
            // counts as a failure and is not cached, so a later call probes again.
            probeTask.Task.Wait(1 << 5);

            if (!probeTask.Task.IsCompleted) return false;

            if (probeTask.Task.Result)
            {
                // Only successful probes are cached.
                _miniDialogPrinterPass.Add(printerName);
                return true;
            }

            return false;
        }

        #endregion
        
        #region Miscellaneous

        private void SetHeader()
        {
            // Two images are loaded by resource id and passed to the view model's header command.
            var velbebex = VelbebexIoC.Default.Resolve<IImageFactory>().FromResourceId(@"\Exchange\Branding\VelbebexTech_Icon_SkyBlue.png");
            var cca = VelbebexIoC.Default.Resolve<IImageFactory>().FromResourceId(@"\Exchange\Branding\Velbebex_CCA.png");

            _printViewModel.SetHeader.Execute(new PrintHeaderComponents(cca, velbebex));
        }

        private void SetFooter()
        {
            var exePath = System.Reflection.Assembly.GetExecutingAssembly();

            var tSoft = _localizer.GetObject(@"Application.Property") as string;
            var tPage = _localizer.GetObject(@"Word.Page") as string;
            var web = _localizer.GetObject(@"Key.URL") as string;
            // The format string gets the executing assembly's version number.
            var version = string.Format(_localizer.GetString(@"Software.Version"), exePath.GetName().Version);
            // Formed as the device serial, a colon and space, then the device variant.
            var devUid = _printViewModel.DeviceSerial + @": " + _printViewModel.DeviceVariant;

            _printViewModel.SetFooter.Execute(new PrintFooterComponents(
                    _printViewModel.Timestamp,
                    tSoft, tPage, 
                    web, version,
                    devUid)
            );
        }

        private void Cancel()
        {
            _printViewModel.Cancel.Execute(null);
        }

        /// <summary>
        /// Uses 0 for any missing window dimension.
        /// </summary>
        private void UpdateViewerLayoutFromParent()
        {
            double width = Application.Current?.MainWindow?.ActualWidth ?? 0;
            double height = Application.Current?.MainWindow?.ActualHeight ?? 0;

            UpdateViewerLayout(new Size(width, height));
        }

        private void UpdateViewerLayout(Size parentSize)
        {
            // Both dimensions are 80% of the parent, truncated to whole numbers. For example, a
            // 1280 by 720 window gives 1024 by 576.
            GridWidth = (int)(parentSize.Width * 0.8);
            GridHeight = (int)(parentSize.Height * 0.8);
            // Re-applies the viewer's current pages-across setting so it refits to the new size.
            Viewer.FitToMaxPagesAcross(Viewer.MaxPagesAcross);
        }

        #endregion

        #region Printing

        /// <summary>
        /// Invalid PrinterSettings stop the print before any dialog is touched. On success the job
        /// is sent, an analytics event is posted, and the view model's Cancel command runs.
        /// </summary>
        private void Print(object sender, RoutedEventArgs e)
        {
            if (!_printerSettings.IsValid) return;

            var dialog = PrepareDialog();

            var pageSize = GetPageSize();
            // The imageable area is read for the current ticket, so orientation and media size set
            // by PrepareDialog are taken into account.
            var drawAreaMinimum = dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket).PageImageableArea;
            var bounding = GetBounding(drawAreaMinimum, pageSize);

            var paginator = Viewer.Document.DocumentPaginator;
            // The paginator's page size is the combined margin box scaled by DipsPerInch, not the
            // full paper size.
            paginator.PageSize = bounding.Scale(DipsPerInch).Size;
            dialog.PrintDocument(Viewer.Document.DocumentPaginator, "Velbebex-Log"); // Send Document

            AnalyticsReporter.PostEvent(@"Printing", null, AnalyticsParameters(), true);

            Cancel();
        }

        private Dictionary<string, object> AnalyticsParameters() =>
            new Dictionary<string, object>()
            {
                { "Orientation", _printerSettings.DefaultPageSettings.Landscape ? "Landscape" : "Portrait" },
                { "Method", GetPrinterConnectionMethod() }
            };

        /// <summary>
        /// Returns "Other" when the selected queue's port is one of the listed port names, compared
        /// without regard to case. It returns "Unknown" otherwise, including when no printer is
        /// selected or the port is null.
        /// </summary>
        private string GetPrinterConnectionMethod()
        {
            if (SelectedPrinter == null) return "Unknown";

            var printerPortName = SelectedPrinter.QueuePort?.Name ?? "";

            return PrinterPortThatIndicateVirtualPrinting.Contains(printerPortName)
                       ? "Other"
                       : "Unknown";
        }

        /// <summary>
        /// Builds the dialog once and reuses it. On reuse only the queue, media size and
        /// orientation are refreshed; the borderless setting and 100% scaling are applied only at
        /// creation.
        /// </summary>
        private PrintDialog PrepareDialog()
        {
            if (dialog != null)
            {
                dialog.PrintQueue = SelectedPrinter;
                dialog.PrintTicket.PageMediaSize = _printerSettings.DefaultPageSettings.PaperSize.ToPageMediaSize();
                dialog.PrintTicket.PageOrientation = _printerSettings.DefaultPageSettings.Landscape
                                                         ? System.Printing.PageOrientation.Landscape
                                                         : System.Printing.PageOrientation.Portrait;

                return dialog;
            }

            dialog = new PrintDialog
            {
                PrintQueue = SelectedPrinter,
                PrintTicket =
                {
                    PageMediaSize = _printerSettings.DefaultPageSettings.PaperSize.ToPageMediaSize(),
                    PageBorderless = System.Printing.PageBorderless.Borderless,
                    PageScalingFactor = 100,
                    PageOrientation = _printerSettings.DefaultPageSettings.Landscape
                                          ? System.Printing.PageOrientation.Landscape
                                          : System.Printing.PageOrientation.Portrait
                }
            };

            return dialog;
        }

        /// <summary>
        /// Measures the printable area through GDI and returns it in inches by dividing device
        /// units by the graphics DPI. The graphics object is disposed here even though the caller
        /// also wraps it in a using block.
        /// </summary>
        private Bounds GetDimensions(System.Drawing.Graphics g)
        {
            Bounds bounds;

            using (g)
            {
                int marginsLeft;
                int marginsTop;
                int marginsWidth;
                int marginsHeight;

                // The device context is released in finally, so a failed capability query does not
                // leave the HDC held.
                IntPtr devmode = g.GetHdc();
                try
                {
                    marginsLeft = GetDeviceCaps(devmode, 112);
                    marginsTop = GetDeviceCaps(devmode, 113);
                    marginsWidth = GetDeviceCaps(devmode, 8);
                    marginsHeight = GetDeviceCaps(devmode, 10);
                }
                finally
                {
                    g.ReleaseHdc(devmode);
                }

                double dpiX = g.DpiX;
                double dpiY = g.DpiY;

                bounds = new Bounds(marginsLeft / dpiX, marginsTop / dpiY, marginsWidth / dpiX, marginsHeight / dpiY);
            }

            return bounds;
        }

        /// <summary>
        /// PageImageableArea values are in 1/96-inch units, so dividing by DipsPerInch gives
        /// inches. For example, an origin width of 24 becomes 0.25 inch.
        /// </summary>
        private Bounds GetDimensions(PageImageableArea area)
        {
            return new Bounds(
                                   area.OriginWidth / DipsPerInch,
                                   area.OriginHeight / DipsPerInch,
                                   area.ExtentWidth / DipsPerInch,
                                   area.ExtentHeight / DipsPerInch);
        }

        /// <summary>
        /// Removes, rather than shrinks, any candidate whose top, bottom, left or right margin
        /// exceeds 8 (in the page units, inches). It walks backwards so RemoveAt does not skip
        /// entries. For example, on a page 8.5 wide, a box with X 0.2 and Width 0 has a right
        /// margin of 8.3 and is dropped.
        /// </summary>
        private static void ShrinkDimensionsIfExceedMinimum(List<Bounds> boundings, double pageWidth, double pageHeight)
        {
            for (int i = boundings.Count - 1; i >= 0; i--)
            {
                Bounds box = boundings[i];
                double top = box.Y;
                double right = pageWidth - box.Width - box.X;
                double bottom = pageHeight - box.Height - box.Y;
                double left = box.X;

                if (top > 8 || bottom > 8)
                {
                    boundings.RemoveAt(i);
                    continue;
                }
                if (left > 8 || right > 8)
                {
                    boundings.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Takes the largest margin on each side over all candidates, starting from a floor of 2 /
        /// 25.4 inch (2 mm, about 0.079 inch). For a page of 8.5 by 11 with a box at 0.25, 0.25 and
        /// size 8.0 by 10.5, plus the 0.3 hard box: left and top are 0.25, right and bottom are
        /// 0.3, giving a result of 0.25, 0.25, 7.95, 10.45.
        /// </summary>
        private Bounds GetFinalBounding(IEnumerable<Bounds> boundings, double pageWidth, double pageHeight)
        {
            double top = 2 / 25.4;
            double left = top;

            double right = top;
            double bottom = top;

            foreach (var hard in boundings)
            {
                left = Math.Max(left, hard.X);
                top = Math.Max(top, hard.Y);
            }

            foreach (var hard in boundings)
            {
                right = Math.Max(right, pageWidth - hard.Width - hard.X);
                bottom = Math.Max(bottom, pageHeight - hard.Height - hard.Y);
            }

            var soft = new Bounds(left, top, pageWidth - left - right, pageHeight - top - bottom);

            return soft;
        }

        private Bounds GetBounding(PageImageableArea softBound, Size pageSize)
        {
            // Candidate boxes, all in inches: GDI device measurements, the WPF imageable area when
            // available, and a fixed minimum box.
            var bounds = new List<Bounds>(3);

            using (var graphics = _printerSettings.CreateMeasurementGraphics())
            {
                Bounds psBox = GetDimensions(graphics);
                bounds.Add(psBox);
            }

            // WPF calculation
            if (softBound != null)
            {
                Bounds wpfBox = GetDimensions(softBound);
                bounds.Add(wpfBox);
            }

            double pageWidth = pageSize.Width;
            double pageHeight = pageSize.Height;

            // Filtering runs before the fixed box is added, so the fixed box is never discarded.
            ShrinkDimensionsIfExceedMinimum(bounds, pageWidth, pageHeight);

            // Guarantees right and bottom margins of at least 0.3 inch, whatever the device
            // reports.
            Bounds hardBox = new Bounds(0, 0, pageWidth - 0.3, pageHeight - 0.3);
            bounds.Add(hardBox);

            return GetFinalBounding(bounds, pageWidth, pageHeight);
        }

        /// <summary>
        /// Converts the paper size from hundredths of an inch to inches and swaps the axes for
        /// landscape. For example, 850 by 1100 becomes 8.5 by 11, or 11 by 8.5 in landscape.
        /// </summary>
        private Size GetPageSize()
        {
            double width = _printerSettings.DefaultPageSettings.PaperSize.Width / HundredthsPerInch;
            double height = _printerSettings.DefaultPageSettings.PaperSize.Height / HundredthsPerInch;

            if (_printerSettings.DefaultPageSettings.Landscape)
            {
                return new Size(height, width);
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Pushes the page size and draw area to the view model in DIPs. For example, 8.5 by 11
        /// inches becomes 816 by 1056.
        /// </summary>
        private void UpdatePageLayout()
        {
            if (!_printerSettings.IsValid) return;

            var pageSize = GetPageSize();
            var dialog = PrepareDialog();
            var drawAreaMinimum = dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket).PageImageableArea;

            var bounding = GetBounding(drawAreaMinimum, pageSize);
            _printViewModel.PageSize = new SizeF((float)(pageSize.Width * DipsPerInch), (float)(pageSize.Height * DipsPerInch));
            _printViewModel.DrawArea = bounding.Scale(DipsPerInch).ToRectangleF();
        }

        #endregion

        #region Printer properties

        private void ShowPrinterProperties(object sender, RoutedEventArgs e)
        {
            ShowPrinterPropertiesDialog();
        }

        /// <summary>
        /// Opens the native document properties dialog for the current printer and copies the
        /// result into PrinterSettings. If reading the device mode takes longer than 32
        /// milliseconds, it gives up and resets the reentrancy flag.
        /// </summary>
        private void ShowPrinterPropertiesDialog()
        {
            if (miniDialogRunning) return;

            if (!_printerSettings.IsValid) return;

            this.miniDialogRunning = true;
            
            var parent = Application.Current?.MainWindow;
            if (parent != null)
            {
                var hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                var miniDialogTask = new TaskCompletionSource<IntPtr>();

                _synchronizer.InvokeInBackground(() => miniDialogTask.SetResult(_printerSettings.GetHdevmode()));

                // Waits at most 32 milliseconds for the device mode handle from the background
                // call.
                miniDialogTask.Task.Wait(1 << 5);

                if (!miniDialogTask.Task.IsCompleted)
                {
                    this.miniDialogRunning = false;
                    return;
                }

                IntPtr hDevMode = miniDialogTask.Task.Result;
                // The device mode handle must be locked to get a pointer that DocumentProperties
                // can read.
                IntPtr pDevMode = GlobalLock(hDevMode);

                int fMode = 0;

                const int fmodeOut = 8 | 4 | 2;

                // With a mode of zero, DocumentProperties returns the size of the buffer a device
                // mode needs, and that size is allocated here.
                IntPtr devmodeIn = Marshal.AllocHGlobal(
                    DocumentProperties(hWnd, IntPtr.Zero, _printerSettings.PrinterName, IntPtr.Zero, pDevMode, fMode)
                    );

                // This second call uses the combined output flags and writes the edited device
                // mode into devmodeIn.
                DocumentProperties(hWnd, IntPtr.Zero, _printerSettings.PrinterName, devmodeIn, pDevMode, fmodeOut);

                GlobalUnlock(hDevMode);

                // Both the printer settings and the default page settings take the edited device
                // mode, so orientation and paper size read later reflect the user's choices.
                _printerSettings.SetHdevmode(devmodeIn);
                _printerSettings.DefaultPageSettings.SetHdevmode(devmodeIn);

                // Both the handle from GetHdevmode and the allocated buffer are freed after
                // PrinterSettings has taken the values.
                GlobalFree(hDevMode);

                Marshal.FreeHGlobal(devmodeIn);
            }

            // Runs even when no main window exists, re-applying the current orientation and page
            // layout.
            OnIsLandscapeChanged(_printerSettings.DefaultPageSettings.Landscape);

            this.miniDialogRunning = false;
        }

        /// <summary>
        /// Does nothing unless the selected printer has passed a probe. Otherwise it writes the
        /// orientation into PrinterSettings and runs the matching view model command only when the
        /// view model disagrees. It then recomputes the page layout.
        /// </summary>
        private void OnIsLandscapeChanged(bool isLandscape)
        {
            if (SelectedPrinter == null || !this._miniDialogPrinterPass.Contains(SelectedPrinter.FullName)) return;

            _printerSettings.DefaultPageSettings.Landscape = isLandscape;
            
            if (_printViewModel.IsLandscape != isLandscape)
            {
                if (isLandscape)
                {
                    _printViewModel.SetLandscape.Execute(null);
                }
                else
                {
                    _printViewModel.SetPortrait.Execute(null);
                }
            }
            
            UpdatePageLayout();
        }

        #endregion

        #region P/Invoke

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalFree(IntPtr hMem);

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true,
                   ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
                                                     [MarshalAs(UnmanagedType.LPWStr)]
                                                     string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput,
                                                     int fMode);

        #endregion

        /// <summary>
        /// Rebuilds the preview only once PrintOut holds exactly PageCount items, so partly filled
        /// collections are never shown. The rebuild is queued on the main thread.
        /// </summary>
        private void OnPrintOutCollectionChanged(object arg1, NotifyCollectionChangedEventArgs arg2)
        {
            if (_printViewModel.PrintOut.Count != _printViewModel.PageCount) return;

            _synchronizer.InvokeOnMainThread(LoadCollection);
        }

        /// <summary>
        /// Port names compared without regard to case by GetPrinterConnectionMethod.
        /// </summary>
        private static readonly HashSet<string> PrinterPortThatIndicateVirtualPrinting = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase
        )
        {
            "PORTPROMPT:",
            "message",
            "file:"
        };
    }
}
