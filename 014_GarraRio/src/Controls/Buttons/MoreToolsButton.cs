/*
 * Extends the labelled button with an optional beta marker. Its visibility can be set by anyone,
 * while its icon resource string can be written only by subclasses. Both are dependency
 * properties, so a template can bind to them.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal abstract class MoreToolsButton : ImageLabelledButton
    {
        /// <summary>
        /// Hidden by default rather than Collapsed, so the marker's space is still reserved in
        /// layout while it is not shown.
        /// </summary>
        public static readonly DependencyProperty BetaIconVisibleProperty = DependencyProperty.Register(
            ((Expression<Func<MoreToolsButton, object>>) (o => o.BetaIconVisible)).GetPropertyNameFromTypedExpression<MoreToolsButton>(),
            typeof (Visibility),
            typeof (MoreToolsButton),
            new FrameworkPropertyMetadata(Visibility.Hidden));

        public Visibility BetaIconVisible
        {
            get { return (Visibility) GetValue(BetaIconVisibleProperty); }
            set { SetValue(BetaIconVisibleProperty, value); }
        }

        protected static readonly DependencyPropertyKey BetaIconResourcePropertyKey = DependencyProperty.RegisterReadOnly(
            ((Expression<Func<MoreToolsButton, object>>) (o => o.BetaIconResource)).GetPropertyNameFromTypedExpression<MoreToolsButton>(),
            typeof (string),
            typeof (MoreToolsButton),
            new PropertyMetadata(""));

        public static readonly DependencyProperty BetaIconResourceProperty = BetaIconResourcePropertyKey.DependencyProperty;

        public string BetaIconResource
        {
            get { return (string) GetValue(BetaIconResourceProperty); }
            // Writes through the read-only key. Outside code can read or bind to the value but not
            // assign it, and it stays empty until a subclass sets it.
            protected set { SetValue(BetaIconResourcePropertyKey, value); }
        }
    }
}
