/*
 * Header for the serial decoding table member: while a mouse button is pressed on it, the body's
 * live content is replaced by a bitmap snapshot of its current rendering. On release, a newly
 * created table view, bound to the table view model saved at press time, goes back in its place.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using GarraRio.Wpf.Viewports.Headers;
using GarraRio.Wpf.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table;

namespace Converters
{
    /// <summary>
    /// Header for the serial decoding table member.
    /// </summary>
    internal sealed class SerialDecodingTableMemberHeaderView : MemberHeaderView
    {
        private readonly SerialDecodingTableMemberHeaderViewModel viewModel;
        private SerialDecodingTableViewModel? table;

        public SerialDecodingTableMemberHeaderView(SerialDecodingTableMemberHeaderViewModel viewModel) : base(viewModel, null, ValueTable.GetInt(1) != 0)
        {
            this.viewModel = viewModel;
        }

        protected override void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Saved here so OnMouseUp can bind the new view to it; it is null when the member
            // content is not a SerialDecodingTableViewModel.
            table = viewModel.Body.MemberContent as SerialDecodingTableViewModel;
            var size = BodyView.RenderSize;
            // The pixel size is the render size truncated to whole numbers, so 300.7 by 120.4
            // gives a 300 by 120 bitmap.
            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, ValueTable.GetDouble(1), ValueTable.GetDouble(1), PixelFormats.Default);
            bitmap.Render(BodyView);
            var container = new Image
            {
                Source = bitmap
            };
            BodyView.ContentControl.Content = container;

            base.OnPreviewMouseDown(sender, e);
        }

        protected override void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new view is built rather than the old one being restored; if no press came before
            // this release, table is null and so is the new view's DataContext.
            BodyView.ContentControl.Content = new SerialDecodingTableView
            {
                DataContext = table
            };
            base.OnMouseUp(sender, e);
        }
    }
}
