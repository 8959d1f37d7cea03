using System.Diagnostics.CodeAnalysis;


namespace Velbebex.Collections.Generic;
#pragma warning disable CS0162 // Unreachable code detected


public static class IDictionaryExtensions
{
    /// <summary>
    /// The default is returned only when the key is absent; a stored null or default value is
    /// returned as stored.
    /// </summary>
    public static TValue? GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue? @default = default) =>
        dictionary.TryGetValue(key, out var value) ? value : @default;

    public enum KeyAlreadyExistsAction
    {
        /// <summary>The existing value will be replaced with the new value.</summary>
        ReplaceWithNewValue = 0,

        /// <summary>The new value will never be added.</summary>
        IgnoreNewValue = 1,

        /// <summary>An exception will be thrown if a dictionary item is added with a duplicate key.</summary>
        ThrowException = 2,
    }

    /// <summary>
    /// Adds the specified key and value to the dictionary.
    /// </summary>
    public static void Add<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            KeyAlreadyExistsAction keyAlreadyExistsAction, KeyValuePair<TKey, TValue> keyValuePair)
    {
        if (keyAlreadyExistsAction == KeyAlreadyExistsAction.ReplaceWithNewValue)
        {
            // Removing a missing key is a no-op, so the Add below always succeeds and the new
            // value replaces any old one.
            dictionary.Remove(keyValuePair.Key);
        }
        else if (keyAlreadyExistsAction == KeyAlreadyExistsAction.IgnoreNewValue)
        {
            if (dictionary.ContainsKey(keyValuePair.Key))
            {
                return;
            }
        }

        // ThrowException, and any value not handled above, reaches here and relies on the
        // dictionary's own duplicate-key exception.
        dictionary.Add(keyValuePair.Key, keyValuePair.Value);
    }

    /// <summary>
    /// Adds the specified keywords and values to the dictionary.
    /// </summary>
    /// <returns>The parameter dictionary with the added keywords and values (if they exist, otherwise the parameter <paramref name="dictionary" />).</returns>
    public static IDictionary<TKey, TValue> Add<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            KeyAlreadyExistsAction keyAlreadyExistsAction, params KeyValuePair<TKey, TValue>[] keyValuePairs)
    {
        // Pairs are applied in order, so duplicate keys within keyValuePairs resolve the same way:
        // the last wins under ReplaceWithNewValue, the first under IgnoreNewValue.
        foreach (var keyValuePair in keyValuePairs)
        {
            dictionary.Add(keyAlreadyExistsAction, keyValuePair);
        }

        // The same instance is returned for chaining.
        return dictionary;
    }
}
