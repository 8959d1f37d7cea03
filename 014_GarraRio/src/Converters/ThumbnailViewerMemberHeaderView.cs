/*
 * Header for the waveform thumbnail viewer member, which passes a string-table title and true to
 * the base header and adds no behaviour of its own.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.VelbebexAi;
using System.Windows;
using GarraRio.Wpf.Viewports.Headers;

namespace Converters
{
    /// <summary>
    /// Header for waveform thumbnail viewer.
    /// </summary>
    internal sealed class ThumbnailViewerMemberHeaderView : MemberHeaderView
    {
        public ThumbnailViewerMemberHeaderView(ThumbnailViewerMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20782), true)
        {
        }
    }
}
