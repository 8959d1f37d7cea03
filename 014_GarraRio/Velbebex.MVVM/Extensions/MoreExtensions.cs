using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;

namespace Velbebex.MVVM.Extensions
{
    /// <summary>A dependency property about to be registered: its name (from a getter) and its owner type.</summary>
    public sealed class DependencyPropertyRegistration
    {
        internal DependencyPropertyRegistration(string name, Type ownerType)
        {
            Name = name;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public Type OwnerType { get; }

        public DependencyProperty Register(Type propertyType, PropertyMetadata metadata = null)
        {
            return DependencyProperty.Register(Name, propertyType, OwnerType, metadata);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>Hands <paramref name="value" /> to <paramref name="function" /> and returns its result (for chains of calls).</summary>
        public static TResult Let<T, TResult>(this T value, Func<T, TResult> function) => function(value);

        /// <summary>The registration of the property that <paramref name="getter" /> reads, owned by the parameter's type.</summary>
        public static DependencyPropertyRegistration GetMethodFromGetExpression<TOwner, TValue>(this ParameterExpression owner, Expression<Func<TOwner, TValue>> getter)
        {
            return new DependencyPropertyRegistration(ExpressionExtensions.GetPropertyNameFromTypedExpression(getter), owner.Type);
        }
    }
}

namespace Velbebex.MVVM.Base
{
    public static class DisposableExtensions
    {
        /// <summary>Adds <paramref name="disposable" /> to <paramref name="disposables" />, to be disposed with them.</summary>
        public static T DisposeWith<T>(this T disposable, CompositeDisposable disposables) where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }
    }

    public static class ViewModelBaseExtensions
    {
        /// <summary>Calls <paramref name="handler" /> with each new value of the property <paramref name="property" /> reads.</summary>
        public static IDisposable AttachMethodUp<TValue>(ViewModelBase viewModel, Expression<Func<TValue>> property, Action<TValue> handler)
        {
            return viewModel.AttachMethodUp(property, handler);
        }
    }
}

namespace Velbebex.Helpers.Extensions
{
    using Velbebex.Helpers.Extensions.Ellipsis;

    public static class StringExtensions
    {
        private const string Ellipsis = "…";

        /// <summary>
        ///     The text shortened with an ellipsis (at its end or in its middle) until it fits
        ///     <paramref name="maxWidth" /> x <paramref name="maxHeight" /> as the measures tell; the whole text
        ///     when it fits or when no ellipsis is wanted.
        /// </summary>
        public static string GenericFitString(this string text, float maxWidth, Func<string, float> measureWidth, float maxHeight, Func<string, float> measureHeight, EllipsisPosition position)
        {
            if (string.IsNullOrEmpty(text) || position == EllipsisPosition.None)
                return text;

            bool Fits(string candidate) => measureWidth(candidate) <= maxWidth && measureHeight(candidate) <= maxHeight;
            if (Fits(text))
                return text;

            string Cut(int keep) => position == EllipsisPosition.Middle
                ? text.Substring(0, (keep + 1) / 2) + Ellipsis + text.Substring(text.Length - keep / 2)
                : text.Substring(0, keep) + Ellipsis;

            int low = 0, high = text.Length - 1;
            while (low < high)
            {
                var mid = (low + high + 1) / 2;
                if (Fits(Cut(mid)))
                    low = mid;
                else
                    high = mid - 1;
            }

            return low == 0 && !Fits(Cut(0)) ? string.Empty : Cut(low);
        }
    }
}

namespace Velbebex.Helpers.Extensions
{
    using Velbebex.Helpers.Extensions.Ellipsis;

    public static class StringExtension
    {
        private const string Ellipsis = "…";

        /// <summary>
        ///     The text with <paramref name="count" /> more characters cut out at the ellipsis position (its end, or its
        ///     middle), the ellipsis shown where they were.
        /// </summary>
        public static string RemoveCharsFromString(string text, EllipsisPosition position, int count)
        {
            if (string.IsNullOrEmpty(text) || position == EllipsisPosition.None)
                return text;

            var plain = text.Replace(Ellipsis, string.Empty);
            count = Math.Min(Math.Max(0, count), plain.Length);
            if (position == EllipsisPosition.Middle)
            {
                var at = (plain.Length - count) / 2;
                return plain.Remove(at, count).Insert(at, Ellipsis);
            }

            return plain.Substring(0, plain.Length - count) + Ellipsis;
        }
    }
}
