/*
 * Specializes MemberHeaderView for a ChannelLabelsMemberHeaderViewModel; its only member is this
 * forwarding constructor.
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class ChannelLabelsMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        /// <summary>
        /// Any nonzero ValueTable.GetInt(4) result becomes true and zero becomes false before
        /// reaching the base.
        /// </summary>
        public ChannelLabelsMemberHeaderView(ChannelLabelsMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20653), ValueTable.GetInt(4) != 0) { }
    }
}
