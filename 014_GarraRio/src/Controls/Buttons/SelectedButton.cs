/*
 * A button that drives a RepeatInputService while it is pressed: a mouse press starts the service
 * with the current input modifiers, and releasing the mouse or leaving the button stops it. The
 * _repeating flag links the two ends, so Stop runs at most once per press and is not called on a
 * leave that had no press before it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class SelectedButton : Button
    {
        /// <summary>
        /// Set on every press even when no service is bound, and cleared only by OnRepeatFinish.
        /// </summary>
        private bool _repeating;
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<SelectedButton>(_ => _.IsSelected),
            typeof(bool), typeof(SelectedButton));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty RepeatServiceProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<SelectedButton>(_ => _.RepeatService),
            typeof(RepeatInputService), typeof(SelectedButton));

        public RepeatInputService RepeatService
        {
            get => (RepeatInputService)GetValue(RepeatServiceProperty);
            set => SetValue(RepeatServiceProperty, value);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            _repeating = true;

            if (RepeatService is not { } validRepeatService)
            {
                return;
            }

            validRepeatService.Start(InputModifiers.CurrentModifiers());
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            OnRepeatFinish();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            OnRepeatFinish();
        }

        /// <summary>
        /// Called from both mouse up and mouse leave. Whichever comes first stops the service and
        /// clears the flag, and the later call then returns at the guard.
        /// </summary>
        private void OnRepeatFinish()
        {
            if (!_repeating)
            {
                return;
            }

            if (RepeatService is { } validRepeatService)
            {
                validRepeatService.Stop();
            }

            _repeating = false;
        }
    }
}
