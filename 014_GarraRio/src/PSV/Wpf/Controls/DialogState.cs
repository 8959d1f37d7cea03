using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Reactive;
using Velbebex.Interfaces.API;
using Velbebex.Interfaces.Table;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Controls.Dialog;
using GarraRio.Wpf.Controls.Format;
using GarraRio.Wpf.Controls.FormatDialog;
using GarraRio.Wpf.Controls.Ribbon;
using GarraRio.Wpf.Helpers.Extensions;
using Velbebex.Services;
using Velbebex.ViewModels.ViewModels;
using GarraRio.Wpf.Controls.Sidebar;
using GarraRio.Wpf.Views;

namespace GarraRio.Wpf.Controls
{
	public enum DialogState
	{
		Minimized,
		Restored,
		Maximized
	}
}
