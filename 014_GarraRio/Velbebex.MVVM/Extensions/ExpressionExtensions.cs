/*
 * Turns property-reading lambdas into property names and uses those names to call a handler on
 * PropertyChanged. Each public method reduces its expression body to a name through GetMemberName.
 * The AttachMethodUp overloads compile the lambda once and read the value again each time a
 * matching change is raised.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace Velbebex.MVVM.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>The name of the property that a lambda such as <c>x => x.Title</c> reads.</summary>
        public static string GetPropertyNameFromTypedExpression<T>(this Expression<Func<T, object>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>The same, callable without qualification where the class is imported with <c>using static</c>.</summary>
        public static string GetPropertyNameFromTypedExpression<T>(Expression<Func<T, object>> expression, bool unqualified = true)
        {
            return GetMemberName(expression.Body);
        }

        public static string GetPropertyNameFromTypedExpression<T, TValue>(this Expression<Func<T, TValue>> expression)
        {
            return GetMemberName(expression.Body);
        }

        public static string GetPropertyNameFromTypedExpression<TValue>(this Expression<Func<TValue>> expression)
        {
            return GetMemberName(expression.Body);
        }

        public static string GetPropertyNameFromExpression<TValue>(Expression<Func<TValue>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        ///     Calls <paramref name="handler" /> with the new value each time the property named by
        ///     <paramref name="property" /> changes; disposing the result detaches it.
        /// </summary>
        public static IDisposable AttachMethodUp<TSource, TValue>(this TSource source, Expression<Func<TValue>> property, Action<TValue> handler)
            where TSource : INotifyPropertyChanged
        {
            // Compiled once per attachment. The handler gets a fresh read after each change, not
            // the value at attach time, and is not called until a change occurs.
            var read = property.Compile();
            return Attach(source, GetMemberName(property.Body), () => handler(read()));
        }

        public static IDisposable AttachMethodUp<TSource, TValue>(this TSource source, Expression<Func<TSource, TValue>> property, Action<TValue> handler)
            where TSource : INotifyPropertyChanged
        {
            var read = property.Compile();
            return Attach(source, GetMemberName(property.Body), () => handler(read(source)));
        }

        private static IDisposable Attach(INotifyPropertyChanged source, string name, Action onChanged)
        {
            // An empty or null property name means every property changed, so it also triggers the
            // handler.
            PropertyChangedEventHandler changed = (_, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    onChanged();
            };
            source.PropertyChanged += changed;
            // Until this is disposed, the source's event keeps the handler and the compiled reader
            // alive.
            return Disposable.Create(() => source.PropertyChanged -= changed);
        }

        private static string GetMemberName(Expression body)
        {
            // Strips conversions such as the boxing Convert that Func<T, object> adds: x =>
            // x.Count becomes Convert(x.Count), whose operand is the member access.
            while (body is UnaryExpression unary)
                body = unary.Operand;

            // Only the outermost member counts: x => x.Title and x => x.Owner.Title both give
            // Title, a getter call get_Title gives Title, any other call gives its method name,
            // and anything else throws ArgumentException.
            return body switch
            {
                MemberExpression member => member.Member.Name,
                MethodCallExpression call when call.Method.Name.StartsWith("get_", StringComparison.Ordinal) => call.Method.Name.Substring(4),
                MethodCallExpression call => call.Method.Name,
                _ => throw new ArgumentException($"{body} does not read a property")
            };
        }
    }
}
