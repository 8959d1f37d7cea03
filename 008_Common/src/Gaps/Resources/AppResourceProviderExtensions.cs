namespace Velbebex.Interfaces.Resources
{
    /// <summary>Lookups with a fallback text over <see cref="IAppResourceProvider"/>.</summary>
    public static class AppResourceProviderExtensions
    {
        /// <summary>The string named <paramref name="key"/>, or <paramref name="defaultValue"/> when no resource holds it.</summary>
        public static string GetStringWithDefault(this IAppResourceProvider provider, ResourceBundles bundle, string key, string defaultValue)
        {
            return provider.GetString(bundle, key, true) ?? defaultValue;
        }
    }
}
