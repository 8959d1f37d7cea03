/*
 * Adds an optional callback, taking a popup window and a dependency property, to the base popup
 * settings; the second constructor hands existing settings to the base constructor.
 */
using System;
using System.Windows;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace Converters;

internal sealed class PopupPropertySettings : PopupSettingsBase
{
    /// <summary>
    /// Nullable and unset by either constructor, so any caller must check it for null before
    /// invoking.
    /// </summary>
    public Action<PopupWindow, DependencyProperty>? PropertyChangedCallback { get; set; }

    public PopupPropertySettings()
    {
    }

    public PopupPropertySettings(IPopupSettings popupSettings) : base(popupSettings)
    {
    }
}
