/*
 * Takes the general MemberHeaderViewModel type and forwards it with a null text and a flag from
 * ValueTable.GetInt(1).
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class MemberHeaderView2 : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        public MemberHeaderView2(MemberHeaderViewModel viewModel) : base(viewModel, null, ValueTable.GetInt(1) != 0) { }
    }
}
