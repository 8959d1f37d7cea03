/*
 * Item container for ChoicePresenter, inheriting MultiStateRowItem2 unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Converters;
using GarraRio.Wpf.Helpers.Definitions;

namespace GarraRio.Wpf.Controls.MultiState;

internal sealed class ChoicePresenterItem : MultiStateRowItem2
{
    public ChoicePresenterItem()
    {
    }
}
