// Stands in on net48 for .NET 7 generic math, which the .NET Framework runtime cannot host (static abstract
// interface members). The operator interfaces named in the type declarations are empty markers here; the
// arithmetic that INumber<T>/IBinaryInteger<T> gave is done by GenericMath<T> below, built once per type.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Numerics
{
    internal interface IEqualityOperators<TSelf, TOther, TResult> { }
    internal interface IComparisonOperators<TSelf, TOther, TResult> { }
    internal interface IAdditionOperators<TSelf, TOther, TResult> { }
    internal interface ISubtractionOperators<TSelf, TOther, TResult> { }
    internal interface IMultiplyOperators<TSelf, TOther, TResult> { }
    internal interface IDivisionOperators<TSelf, TOther, TResult> { }
    internal interface IMinMaxValue<TSelf> { }
}

namespace System
{
    internal interface IParsable<TSelf> { }
}

namespace Velbebex.Numerics
{
    /// <summary>
    /// Arithmetic, bit patterns and parsing of a primitive number type <typeparamref name="T"/>.
    /// Types narrower than int are computed in int and wrapped back, as C# does.
    /// </summary>
    internal static class GenericMath<T>
    {
        internal delegate bool TryParseFunc(string s, NumberStyles style, IFormatProvider provider, out T result);

        internal static readonly Func<T, T, T> Add = Binary(Expression.Add);
        internal static readonly Func<T, T, T> Subtract = Binary(Expression.Subtract);
        internal static readonly Func<T, T, T> Multiply = Binary(Expression.Multiply);
        internal static readonly Func<T, T, T> Divide = Binary(Expression.Divide);
        internal static readonly Func<T, ulong> ToBits = Convert<T, ulong>();
        internal static readonly Func<ulong, T> FromBits = Convert<ulong, T>();
        internal static readonly Func<T, double> ToDouble = Convert<T, double>();
        internal static readonly Func<double, T> FromDouble = Convert<double, T>();
        internal static readonly TryParseFunc TryParse = (TryParseFunc)Delegate.CreateDelegate(typeof(TryParseFunc),
            typeof(T).GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null,
                new[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider), typeof(T).MakeByRefType() }, null));

        /// <summary>The style a plain decimal number of <typeparamref name="T"/> is parsed with.</summary>
        internal static readonly NumberStyles NumberStyle = typeof(T) == typeof(float) || typeof(T) == typeof(double) || typeof(T) == typeof(decimal)
            ? NumberStyles.Float | NumberStyles.AllowThousands
            : NumberStyles.Integer;

        private static Type Wide => Type.GetTypeCode(typeof(T)) <= TypeCode.UInt16 ? typeof(int) : typeof(T);

        private static Func<T, T, T> Binary(Func<Expression, Expression, BinaryExpression> operation)
        {
            var left = Expression.Parameter(typeof(T));
            var right = Expression.Parameter(typeof(T));
            var body = Expression.Convert(operation(Expression.Convert(left, Wide), Expression.Convert(right, Wide)), typeof(T));
            return Expression.Lambda<Func<T, T, T>>(body, left, right).Compile();
        }

        private static Func<TFrom, TTo> Convert<TFrom, TTo>()
        {
            var value = Expression.Parameter(typeof(TFrom));
            return Expression.Lambda<Func<TFrom, TTo>>(Expression.Convert(value, typeof(TTo)), value).Compile();
        }
    }
}
