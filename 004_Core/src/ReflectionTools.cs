namespace QuavoRix;

/// <summary>
/// Defines a set of extensions used to assist with reflection
/// </summary>
public static class ReflectionTools
{
    public static bool TryGetPropertyValue<T>(this object? obj, string propertyName, out T? value)
    {
        ArgumentNullException.ThrowIfNull(propertyName);

        // Finds public properties only. A missing property, a null value, and a value of another
        // type all return false, so callers cannot tell these cases apart.
        if (obj is not null && 
            obj.GetType().GetProperty(propertyName) is { } propertyInfo && 
            propertyInfo.GetValue(obj) is T propertyValue)
        {
            value = propertyValue;
            return true;
        }

        value = default;
        return false;
    }

    public static T? GetPropertyValueOrDefault<T>(this object? obj, string propertyName, T? defaultValue)
    {
        // ReSharper disable once CanSimplifyDictionaryTryGetValueWithGetValueOrDefault
        // We need to cast default value appropriately, so GET + default can cause problems
        return obj.TryGetPropertyValue(propertyName, out T? propertyValue) ? propertyValue : defaultValue;
    }

    public static T? GetPropertyValueOrDefault<T>(this object? obj, string propertyName, Func<object?, T?> defaultValueFunction)
    {
        // Runs the fallback only when the lookup fails, and passes it the original object, which
        // may be null.
        return obj.TryGetPropertyValue(propertyName, out T? propertyValue) ? propertyValue : defaultValueFunction(obj);
    }
}
