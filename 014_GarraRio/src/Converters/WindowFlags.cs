/*
 * Bit flags combined with bitwise OR; some names share one value or are built from others.
 */
using System;

namespace Converters
{
	/// <summary>
	/// Extended window style flags
	/// </summary>
	[Flags]
	internal enum WindowFlags
	{
		Caption = 16,
		ToolWindow = 262144,
		NoSnap = 512,
		ClipChildren = 33554432,
		WsExContextHelp = 1024,
		SystemMenu = 65536,
		Overlapped = 1,
		Minimized = 32768,
		NoInherit = 4194304,
		None = 0,
		Popup = 16384,
		Default = 0,
		SizeBox = 64,
		Disabled = 134217728,
		VScroll = 1048576,
		Border = 4,
		HScroll = 2097152,
		/// <summary>
		/// 768 is NoSnap (512) plus Sunken (256).
		/// </summary>
		FrameStyle = 768,
		/// <summary>
		/// 392 is Sunken, Maximized and Visible: 256 + 128 + 8.
		/// </summary>
		ClientStyle = 392,
		RightAligned = 4096,
		Empty = 0,
		Child = 8192,
		Group = 131072,
		Maximized = 128,
		Visible = 8,
		Tabbed = 32,
		Sunken = 256
	}
}
