#nullable enable

using System.ComponentModel;
using System.Globalization;

namespace MelnoZa.Common.Security
{
  public partial class FeaturesLookup
  {
    /// <summary>
    /// Reads the feature <paramref name="name"/> as a <typeparamref name="T"/> (parsed with the invariant culture).
    /// </summary>
    /// <returns>False when the feature is missing or its text is no <typeparamref name="T"/>.</returns>
    public bool TryGetFeature<T>(string name, out T feature)
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (_readOnlyDictionary.TryGetValue(name, out string? text))
      {
        try
        {
          if (TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text.Trim()) is T value)
          {
            feature = value;
            return true;
          }
        }
        catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException)
        {
        }
      }

      feature = default!;
      return false;
    }
  }
}
