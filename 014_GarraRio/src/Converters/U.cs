using System.Windows.Controls;
using GarraRio.Wpf.Viewports.Headers;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.VelbebexAi;

namespace Converters
{
    // --- Custom Header Views ---

    /// <summary>
    /// Header for the notes member.
    /// </summary>
    internal sealed class NotesMemberHeaderView : MemberHeaderView
    {
        /// <summary>
        /// Header text comes from the string table entry; otherwise it matches the other headers.
        /// </summary>
        public NotesMemberHeaderView(NotesMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20798), true) { }
    }

    /// <summary>
    /// Header for the VelbebexAI member.
    /// </summary>
    internal sealed class VelbebexAiMemberHeaderView : MemberHeaderView
    {
        /// <summary>
        /// Only the string table entry differs from the notes header.
        /// </summary>
        public VelbebexAiMemberHeaderView(VelbebexAiMemberHeaderViewModel viewModel) : base(viewModel, StringTable.GetString(20946), true) { }
    }
}
