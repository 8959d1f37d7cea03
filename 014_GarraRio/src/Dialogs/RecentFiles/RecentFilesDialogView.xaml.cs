/*
 * Code-behind for the recent files dialog view; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.RecentFiles;

internal sealed partial class RecentFilesDialogView : UserControl
{
    #region Constructors

    public RecentFilesDialogView()
    {
        InitializeComponent();
    }

    #endregion
}
