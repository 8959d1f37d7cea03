using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Common
{
    public enum UiTextLabels
    {
        ExitUnsavedFiles,
        ExitAreYouSure,
        ExitSaveInProgressTitle,
        ExitSaveInProgressText
    }

    /// <summary>Texts of the application's own messages, looked up by label in the strings table.</summary>
    public static class UiText
    {
        public static string Get(UiTextLabels label)
        {
            return VelbebexIoC.Default.Resolve<Localizer>(nameof(UiText)).GetString("UiText." + label);
        }
    }
}

namespace Velbebex.Resources
{
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    /// <summary>Static access to the strings table.</summary>
    public static class ResourceProvider
    {
        public static string GetResourceString(string key)
        {
            return VelbebexIoC.Default.Resolve<Localizer>(nameof(ResourceProvider)).GetString(key);
        }
    }
}

namespace Velbebex.Resources
{
    /// <summary>The application assembly's name (used as the label of its IoC resolutions).</summary>
    public static class Assembly
    {
        public static string Name => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "GarraRio.Wpf";
    }
}
