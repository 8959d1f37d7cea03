/*
 * A toggle button that runs a bound command instead of toggling itself. OnClick checks
 * ToggleCommand's CanExecute and then calls Execute, both with a null parameter. The other
 * dependency properties hold content, brushes and a parameter for each checked state, plus a
 * disabled brush and an automation id, for templates or styles to read. Each property is
 * registered once in a static field and reached through a CLR wrapper of the same name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class PlaybackButton : ToggleButton
    {
        /// <summary>
        /// Registered names must match the CLR wrapper names exactly, because XAML attributes and
        /// bindings find a dependency property by that name. With no metadata the command defaults
        /// to null, so a click does nothing until a command is bound.
        /// </summary>
        public static DependencyProperty ToggleCommandProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.ToggleCommand),
            typeof(ICommand), typeof(PlaybackButton));

        /// <summary>
        /// Assigning here makes this a local value, which outranks style setters in WPF's
        /// precedence, so only a value set on the element itself, in XAML or code, replaces this
        /// default automation id.
        /// </summary>
        public PlaybackButton() =>
            ToggleLabelAutomationId = "UsersAmended_9859";

        public static DependencyProperty CheckedCommandParameterProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.CheckedCommandParameter),
            typeof(object), typeof(PlaybackButton));

        /// <summary>
        /// Both content properties default to an empty string, while the brush, parameter and
        /// command properties have no metadata and default to null.
        /// </summary>
        public static DependencyProperty CheckedContentProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.CheckedContent),
            typeof(object), typeof(PlaybackButton),
            new FrameworkPropertyMetadata(""));

        public static DependencyProperty CheckedBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.CheckedBrush),
            typeof(Brush), typeof(PlaybackButton));

        public static DependencyProperty UncheckedCommandParameterProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.UncheckedCommandParameter),
            typeof(object), typeof(PlaybackButton));

        public static DependencyProperty UncheckedContentProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.UncheckedContent),
            typeof(object), typeof(PlaybackButton),
            new FrameworkPropertyMetadata(""));

        public static DependencyProperty UncheckedBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.UncheckedBrush),
            typeof(Brush), typeof(PlaybackButton));

        public static DependencyProperty ToggleLabelAutomationIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.ToggleLabelAutomationId),
            typeof(string), typeof(PlaybackButton));

        public static DependencyProperty DisabledBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(_ => _.DisabledBrush),
            typeof(Brush), typeof(PlaybackButton));

        /// <summary>
        /// Because base.OnClick is not called, the ToggleButton's own IsChecked flip, the Click
        /// event and the inherited Command property do not run here. IsChecked changes only if
        /// something else sets it, such as a binding that the command updates.
        /// </summary>
        protected override void OnClick()
        {
            // Example: if no ToggleCommand is bound, or its CanExecute(null) returns false, the
            // click returns with no effect.
            if (ToggleCommand is not { } toggleCommand || !toggleCommand.CanExecute(null))
            {
                return;
            }

            if (ToggleCommand is not { } validCommand)
            {
                return;
            }

            validCommand.Execute(null);
        }

        /// <summary>
        /// Keep these wrappers thin, because bindings and styles call GetValue and SetValue
        /// directly, so logic added to an accessor would be skipped.
        /// </summary>
        public ICommand ToggleCommand
        {
            get => (ICommand)GetValue(ToggleCommandProperty);
            set => SetValue(ToggleCommandProperty, value);
        }

        public object CheckedCommandParameter
        {
            get => GetValue(CheckedCommandParameterProperty);
            set => SetValue(CheckedCommandParameterProperty, value);
        }

        public object CheckedContent
        {
            get => GetValue(CheckedContentProperty);
            set => SetValue(CheckedContentProperty, value);
        }

        public Brush CheckedBrush
        {
            get => (Brush)GetValue(CheckedBrushProperty);
            set => SetValue(CheckedBrushProperty, value);
        }

        public object UncheckedCommandParameter
        {
            get => GetValue(UncheckedCommandParameterProperty);
            set => SetValue(UncheckedCommandParameterProperty, value);
        }

        public object UncheckedContent
        {
            get => GetValue(UncheckedContentProperty);
            set => SetValue(UncheckedContentProperty, value);
        }

        public Brush UncheckedBrush
        {
            get => (Brush)GetValue(UncheckedBrushProperty);
            set => SetValue(UncheckedBrushProperty, value);
        }

        public Brush DisabledBrush
        {
            get => (Brush)GetValue(DisabledBrushProperty);
            set => SetValue(DisabledBrushProperty, value);
        }

        public string ToggleLabelAutomationId
        {
            get => (string)GetValue(ToggleLabelAutomationIdProperty);
            set => SetValue(ToggleLabelAutomationIdProperty, value);
        }
    }
}
