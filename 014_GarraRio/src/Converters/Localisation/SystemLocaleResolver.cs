/*
 * Reports the current UI culture name as the only preferred locale.
 */
using System.Globalization;
using Velbebex.Common.Localisation;

namespace Converters;

internal sealed class SystemLocaleResolver : ISystemLocaleResolver
{
    public string[] Locales => [CultureInfo.CurrentUICulture.ToString()];
}
