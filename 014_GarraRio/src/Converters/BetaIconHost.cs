/*
 * Holds a theme-derived resource name as a read-only dependency property so that bindings can use
 * it as their source.
 */
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace Converters
{
    internal sealed class BetaIconHost : DependencyObject
    {
        #region Themes
        /// <summary>
        /// Registered read-only, so only code holding this key can write the value. The default is
        /// an empty string.
        /// </summary>
        protected static readonly DependencyPropertyKey BetaIconResourcePropertyKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<BetaIconHost>(x => x.BetaIconResource), typeof(string), typeof(BetaIconHost), new PropertyMetadata(""));
        public static readonly DependencyProperty BetaIconResourceProperty = BetaIconResourcePropertyKey.DependencyProperty;

        public string BetaIconResource
        {
            get { return (string)GetValue(BetaIconResourceProperty); }
            // The class is sealed, so the protected setter can only be used from inside it.
            protected set { SetValue(BetaIconResourcePropertyKey, value); }
        }

        #endregion


        #region Constructor
        public BetaIconHost(string themeName)
        {
            // The name is stored once here and is never changed afterwards.
            BetaIconResource = themeName;
        }
        #endregion
    }
}
