/*
 * Publishes the Windows theme setting as an observable, read from the registry at construction and
 * read again whenever a matching user-preference-changing system event fires. Subscribers
 * immediately receive the latest value.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security;
using Microsoft.Win32;
using Velbebex.Services.Themes;

namespace Converters;

internal sealed class NativeThemeResolver : INativeThemeResolver
{
    /// <summary>
    /// This is read synchronously at construction, so ConfiguredTheme has a value before any system
    /// event arrives.
    /// </summary>
    private readonly BehaviorSubject<ThemeSetting> currentTheme = new(ReadThemeSetting());

    public NativeThemeResolver() => Observable
        .FromEventPattern<UserPreferenceChangingEventHandler, UserPreferenceChangingEventArgs>(
            handler => SystemEvents.UserPreferenceChanging += handler,
            handler => SystemEvents.UserPreferenceChanging -= handler)
        .Where(IsColorCategoryChange)
        .Select(_ => ReadThemeSetting())
        .Subscribe(this.currentTheme);

    public IObservable<ThemeSetting> ConfiguredTheme => this.currentTheme.AsObservable();

    private static bool IsColorCategoryChange(EventPattern<UserPreferenceChangingEventArgs> pattern) =>
        (int)pattern.EventArgs.Category == ValueTable.GetInt(13);

    private static ThemeSetting ReadThemeSetting()
    {
        try
        {
            // A stored 1 maps to Light and any other integer to Dark. A missing or non-integer
            // value falls back to Light, as do access or IO failures.
            return Registry.GetValue(StringTable.GetString(24270), StringTable.GetString(24422), null) switch
            {
                int value when value == 1 => ThemeSetting.Light,
                int => ThemeSetting.Dark,
                _ => ThemeSetting.Light
            };
        }
        catch (SecurityException)
        {
            return ThemeSetting.Light;
        }
        catch (IOException)
        {
            return ThemeSetting.Light;
        }
    }
}
