/*
 * Adapts MemberHeaderView to a ConnectDetectMemberHeaderViewModel by fixing the StringTable text
 * and nonzero-tested ValueTable flag that the base constructor receives.
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class ConnectDetectMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        public ConnectDetectMemberHeaderView(ConnectDetectMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20842), ValueTable.GetInt(4) != 0) { }
    }
}
