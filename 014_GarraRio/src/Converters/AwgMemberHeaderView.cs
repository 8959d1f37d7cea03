/*
 * Specializes the shared MemberHeaderView for an AwgMemberHeaderViewModel, handing the base a
 * StringTable text and a flag that is true whenever ValueTable.GetInt(4) is nonzero.
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class AwgMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        public AwgMemberHeaderView(AwgMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20856), ValueTable.GetInt(4) != 0) { }
    }
}
