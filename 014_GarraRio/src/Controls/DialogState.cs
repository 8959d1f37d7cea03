/*
 * Display states of a dialog; Minimized comes first, so it is zero and the default value.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Reactive;
using Velbebex.Interfaces.Table;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.Services;

namespace GarraRio.Wpf.Controls
{
	public enum DialogState
	{
		Minimized,
		Restored,
		Maximized
	}
}
