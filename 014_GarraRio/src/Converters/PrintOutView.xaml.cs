/*
 * Hosts a print preview for a print-out view model. The constructor binds the view model as
 * DataContext and copies the model's graph image into a WriteableBitmap shown by PrintImage. After
 * copying, the image is disposed through a background synchronizer. The PageSize and PrintArea
 * properties expose the page bounds and the image rectangle from the same model, falling back to
 * fixed defaults when no model was given.
 */
namespace GarraRio.Wpf.Dialogs.Printing
{
    internal sealed partial class PrintOutView : System.Windows.Controls.Grid
    {
        public PrintOutView(Velbebex.ViewModels.Dialogs.Printing.PrintOutViewModel viewModel)
        {
            // With a null model the constructor returns before InitializeComponent, so the XAML
            // content is never created and the viewModel field stays null. PageSize and PrintArea
            // then return their fallback values.
            if (viewModel == null)
            {
                return;
            }
            this.viewModel = viewModel;
            InitializeComponent();
            DataContext = this.viewModel;
            DrawImage(this.viewModel.Graph);
        }

        /// <summary>
        /// The bitmap is created only on the first call and sized from that image, and later calls
        /// reuse it. If TryLock fails within its timeout, the pixels are skipped but the image is
        /// still disposed.
        /// </summary>
        private void DrawImage(Velbebex.Common.Types.Drawing.Interfaces.IImage image)
        {
            if (image == null)
            {
                return;
            }

            if (bitmap == null)
            {
                bitmap = new System.Windows.Media.Imaging.WriteableBitmap(image.Width, image.Height, global::Converters.ValueTable.GetDouble(1), global::Converters.ValueTable.GetDouble(1), System.Windows.Media.PixelFormats.Bgra32, null);
                PrintImage.Source = bitmap;
            }

            if (bitmap.TryLock(new System.Windows.Duration(System.TimeSpan.FromMilliseconds(global::Converters.ValueTable.GetInt(4)))))
            {
                System.Windows.Int32Rect area = new System.Windows.Int32Rect(global::Converters.ValueTable.GetInt(1), global::Converters.ValueTable.GetInt(1), bitmap.PixelWidth, bitmap.PixelHeight);
                // The stride is the image width times a per-pixel byte count from ValueTable,
                // which must match the Bgra32 layout returned by GetPixelData.
                bitmap.WritePixels(area, image.GetPixelData(), image.Width * global::Converters.ValueTable.GetInt(13), global::Converters.ValueTable.GetInt(1), global::Converters.ValueTable.GetInt(1));
                bitmap.Unlock();
            }

            // Disposal is queued through the synchronizer rather than run inline. The queue
            // receives the image whether or not the pixels were written.
            Synchronizer.InvokeInBackground(new System.Action(image.Dispose), null);
        }

        public Velbebex.Common.Types.Drawing.SizeF PageSize
        {
            get
            {
                Velbebex.ViewModels.Dialogs.Printing.PrintOutViewModel model = viewModel;
                if (model == null)
                {
                    return new Velbebex.Common.Types.Drawing.SizeF(global::Converters.ValueTable.GetFloat(0), global::Converters.ValueTable.GetFloat(0));
                }

                return model.PageBounds;
            }
        }

        public System.Windows.Rect PrintArea
        {
            get
            {
                Velbebex.ViewModels.Dialogs.Printing.PrintOutViewModel model = viewModel;
                // Each coordinate and size falls back to a ValueTable default when no model is
                // present. Otherwise the origin comes from the model and the size from the model's
                // graph.
                double x = model == null ? global::Converters.ValueTable.GetFloat(0) : model.OriginPoint.X;
                double y = model == null ? global::Converters.ValueTable.GetFloat(0) : model.OriginPoint.Y;
                double width = model == null ? global::Converters.ValueTable.GetInt(1) : model.Graph.Width;
                double height = model == null ? global::Converters.ValueTable.GetInt(1) : model.Graph.Height;
                return new System.Windows.Rect(x, y, width, height);
            }
        }

        private static readonly Velbebex.MVVM.Interfaces.ISynchronizer Synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>(global::Converters.StringTable.GetString(59362));

        private readonly Velbebex.ViewModels.Dialogs.Printing.PrintOutViewModel viewModel;

        private System.Windows.Media.Imaging.WriteableBitmap bitmap;
    }
}
