/*
 * Code-behind for one recent-file entry view; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.RecentFiles;

internal sealed partial class RecentFileItemView : UserControl
{
    #region Constructors

    public RecentFileItemView()
    {
        InitializeComponent();
    }

    #endregion
}
