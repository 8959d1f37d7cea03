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
