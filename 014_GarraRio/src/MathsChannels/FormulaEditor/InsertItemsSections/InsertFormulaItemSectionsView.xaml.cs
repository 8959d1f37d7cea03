/*
 * Code-behind that only loads the view's XAML-defined content on construction.
 */
namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections;

internal sealed partial class InsertFormulaItemSectionsView
{
    public InsertFormulaItemSectionsView()
    {
        InitializeComponent();
    }
}
