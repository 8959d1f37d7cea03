/*
 * Binds a MasksMemberHeaderViewModel to MemberHeaderView with a null text argument and a flag true
 * only when ValueTable.GetInt(1) is nonzero.
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class MasksMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        public MasksMemberHeaderView(MasksMemberHeaderViewModel viewModel) : base(viewModel, null, ValueTable.GetInt(1) != 0) { }
    }
}
