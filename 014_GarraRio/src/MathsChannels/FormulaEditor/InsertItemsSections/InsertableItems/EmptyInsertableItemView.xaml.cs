/*
 * Code-behind that only loads the view's XAML-defined content on construction.
 */
namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

internal sealed partial class EmptyInsertableItemView
{
    public EmptyInsertableItemView()
    {
        InitializeComponent();
    }
}
