/*
 * Lets the user pick a custom color through the Windows Forms color dialog and writes the choice
 * back to the bound ColorViewModel. The view model is captured whenever the DataContext changes to
 * that type. The dialog is created on first use and then reused.
 */
namespace GarraRio.Wpf.Dialogs;

using System.Windows;
using Velbebex.ViewModels.Dialogs.ColorPicker;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common.Types.Drawing;

/// <summary>
/// Interaction logic for ColorView.xaml
/// </summary>
internal sealed partial class ColorView
{
    private ColorViewModel? viewModel;
    private ColorDialog? dlg;

    public ColorView()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is ColorViewModel vm)
        {
            this.viewModel = vm;
        }
    }

    private void CustomButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (this.dlg == null)
        {
            this.dlg = new ColorDialog();
            this.dlg.FullOpen = true;
        }
        // Places the current color in the first custom-color slot, converted from ARGB to the OLE
        // color value the dialog expects.
        this.dlg.CustomColors = new[] {ColorTranslator.ToOle(System.Drawing.Color.FromArgb(this.viewModel!.Color.ToArgb()))};

        // If the dialog is cancelled, the view model's color stays unchanged.
        if (this.dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            this.viewModel!.Color = Velbebex.Common.Types.Drawing.Color.FromArgb(this.dlg.Color.ToArgb());
        }
    }
}
