/*
 * Pulls member metadata out of lambda selectors over T, such as x => x.Name. Each method requires
 * the lambda body to be a MemberExpression and throws ArgumentException otherwise, so a selector
 * that boxes a value-type member, as in x => (object)x.Id, is rejected because its body is a
 * conversion.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace QuavoRix;

public static class MemberTools<T>
{
    public static MemberInfo GetMember<TValue>(Expression<Func<T, TValue>> propertySelector)
    {
        ArgumentNullException.ThrowIfNull(propertySelector);

        if (propertySelector.Body is not MemberExpression body)
            throw new ArgumentException("Selector must be a MemberExpression", nameof(propertySelector));

        return body.Member;
    }

    public static string GetMemberName<TValue>(Expression<Func<T, TValue>> propertySelector)
    {
        ArgumentNullException.ThrowIfNull(propertySelector);

        if (propertySelector.Body is not MemberExpression body)
            throw new ArgumentException("Selector must be a MemberExpression", nameof(propertySelector));

        return body.Member.Name;
    }

    public static PropertyInfo? GetProperty<TValue>(Expression<Func<T, TValue>> propertySelector)
    {
        ArgumentNullException.ThrowIfNull(propertySelector);

        if (propertySelector.Body is not MemberExpression body)
            throw new ArgumentException("Selector must be a MemberExpression", nameof(propertySelector));

        // Looks the name up as a property on the lambda's parameter type, so a selected field
        // gives null, and for x => x.A.B the lookup is for a property named B on T.
        return propertySelector.Parameters[0].Type.GetProperty(body.Member.Name);
    }
}
