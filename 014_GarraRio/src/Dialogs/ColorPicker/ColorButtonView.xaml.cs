/*
 * Code-behind for a color button control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.ColorPicker;

    internal sealed partial class ColorButtonView : UserControl
    {
        public ColorButtonView()
        {
            InitializeComponent();
        }
    }
