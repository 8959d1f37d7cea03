using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GarraRio.Wpf.MathsFormulaEditor
{
    /// <summary>
    ///     The formula editor of another version (the parameter and provider browser that
    ///     <c>MathsFormulaEditorView</c> shows): its commands and texts. The program has no place for that
    ///     view; the maths channels use the formula editor of <c>MathsFormulaEntryView</c>.
    /// </summary>
    internal sealed class MathsFormulaEditor
    {
        public static readonly string ParamTextToolTipText = "The value of the selected parameter";

        public static readonly RoutedCommand ShowPropBrowserCommand = new RoutedCommand(nameof(ShowPropBrowserCommand), typeof(MathsFormulaEditor));

        public static readonly RoutedCommand PastePropertyCommand = new RoutedCommand(nameof(PastePropertyCommand), typeof(MathsFormulaEditor));

        public static readonly RoutedCommand ClearTextCommand = new RoutedCommand(nameof(ClearTextCommand), typeof(MathsFormulaEditor));

        public ObservableCollection<FunctionParameterEditor> Parameters { get; } = new ObservableCollection<FunctionParameterEditor>();
    }

    /// <summary>A parameter of a maths function as the formula editor of another version edits it.</summary>
    internal sealed class FunctionParameterEditor
    {
        public string Name { get; set; }

        public string PostfixedArgName { get; set; }

        public string ValueString { get; set; }

        public ObservableCollection<FunctionParameterEditor> Parameters { get; } = new ObservableCollection<FunctionParameterEditor>();
    }
}
