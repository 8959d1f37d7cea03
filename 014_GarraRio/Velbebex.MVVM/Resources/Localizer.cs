using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Resources;

namespace Velbebex.MVVM.Resources
{
    /// <summary>
    ///     The application's texts and resources (the embedded Strings table) in the current UI culture.
    ///     A key the table does not hold is returned as it is.
    /// </summary>
    public sealed class Localizer
    {
        private const string ResourceName = "GarraRio.Wpf.Velbebex.Resources.Strings";

        private readonly ResourceManager resourceManager = new ResourceManager(ResourceName, typeof(Localizer).Assembly);
        private readonly BehaviorSubject<CultureInfo> culture = new BehaviorSubject<CultureInfo>(CultureInfo.CurrentUICulture);

        public CultureInfo Culture
        {
            get => culture.Value;
            set
            {
                CultureInfo.CurrentUICulture = value;
                culture.OnNext(value);
            }
        }

        /// <summary>Tells each change of culture (not the current one).</summary>
        public IObservable<CultureInfo> CultureChanged => culture.Skip(1);

        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            return Find(key) as string ?? key;
        }

        public object GetObject(string key)
        {
            return string.IsNullOrEmpty(key) ? null : Find(key);
        }

        private object Find(string key)
        {
            try
            {
                return resourceManager.GetObject(key, Culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }

    public static class LocalizerExtensions
    {
        public static string GetString(Localizer localizer, string key)
        {
            return localizer.GetString(key);
        }
    }
}
