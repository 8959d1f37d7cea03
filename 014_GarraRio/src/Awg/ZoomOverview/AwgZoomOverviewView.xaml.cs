/*
 * Places the ZoomOverviewFloater near the control's lower-right corner each time it opens, and
 * shows or hides the labels of every descendant HorizontalImageLabelledTableButton as the
 * control's width crosses a ValueTable threshold.
 */
using Converters;
using GarraRio.Wpf.Controls.Buttons;
using System.Windows;


namespace GarraRio.Wpf.Awg.ZoomOverview {
    
    
    internal sealed partial class AwgZoomOverviewView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public AwgZoomOverviewView() {
            InitializeComponent();
        }
        
        private void OnOpened(object sender, RoutedEventArgs e) {
            int rightOffset = ValueTable.GetInt(72);
            int bottomOffset = ValueTable.GetInt(7);
            ZoomOverviewFloater.Body.Width = ValueTable.GetDouble(83);
            // The left and top margins put the body's right and bottom edges rightOffset and
            // bottomOffset inside the control: with ActualWidth 800, content width 200 and
            // rightOffset 10, the left margin is 590.
            ZoomOverviewFloater.AnchoredMargin = new Thickness(
                ActualWidth - ZoomOverviewFloater.BodyContentControl.ActualWidth - rightOffset,
                ActualHeight - ZoomOverviewFloater.BodyContentControl.ActualHeight - bottomOffset,
                ValueTable.GetDouble(2),
                ValueTable.GetDouble(2));
        }
        
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            int minimumWidth = ValueTable.GetInt(41);
            // The comparison is strict, so a width exactly equal to the threshold keeps labels
            // visible.
            bool isNarrow = e.NewSize.Width < minimumWidth;
            // Every resize sets each button both ways, so labels come back once the control widens
            // again.
            foreach (HorizontalImageLabelledTableButton button in VisualTreeQueries.CollectDescendants<HorizontalImageLabelledTableButton>(this)) {
                button.LabelVisibility = isNarrow ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
