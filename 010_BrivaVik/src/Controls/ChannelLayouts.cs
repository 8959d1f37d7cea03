using System.Collections.Generic;

namespace BrivaVik.Controls;

/// <summary>
/// Channel layout.
/// </summary>
public enum ChannelLayouts
{
		/// <summary>
		/// The overlay.
		/// </summary>
		Overlay,

		/// <summary>
		/// The stack.
		/// </summary>
		Stack,

		/// <summary>
		/// The custom.
		/// </summary>
		Custom,

		// The names the views' users give these layouts.
		Stacked = Stack,
		Seperate = Stack,
		/// <summary>
		/// Each alias equals Overlay or Stack, so a switch over this enum cannot also list it as
		/// its own case.
		/// </summary>
		Overlapped = Overlay,
		ChannelsOverlaid = Overlay,
		One = Overlay
}
