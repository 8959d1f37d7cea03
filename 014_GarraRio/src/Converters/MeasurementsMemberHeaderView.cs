/*
 * Specializes MemberHeaderView for a MeasurementsMemberHeaderViewModel.
 */
using System.Windows;
using System.Windows.Controls;


using Velbebex.MVVM;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Velbebex.Resources;

namespace Converters
{
    internal sealed class MeasurementsMemberHeaderView : global::GarraRio.Wpf.Viewports.Headers.MemberHeaderView
    {
        /// <summary>
        /// Unlike the Graph and Masks headers, this passes a StringTable text and tests
        /// ValueTable.GetInt(4) rather than GetInt(1) for the flag.
        /// </summary>
        public MeasurementsMemberHeaderView(MeasurementsMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20821), ValueTable.GetInt(4) != 0) { }
    }
}
