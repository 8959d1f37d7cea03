/*
 * Wraps a GraphMemberHeaderViewModel in MemberHeaderView, passing null instead of a StringTable
 * text and deriving the flag from ValueTable.GetInt(1).
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.Resources;
using Velbebex.ViewModels.Viewports.GraphMember;

namespace Converters
{
    internal sealed class GraphMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        public GraphMemberHeaderView(GraphMemberHeaderViewModel viewModel) : base(viewModel, null, ValueTable.GetInt(1) != 0) { }
    }
}
