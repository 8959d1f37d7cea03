/*
 * Defines the image size, image margin and corner radius of a themed image button as dependency
 * properties, so templates can bind to them and subclasses can change them. Width, height and
 * corner radius can be read and written by anyone. The image margin is read-only to outside code:
 * its key is protected, so only this class and its subclasses may write it, for example from a
 * constructor as the table button does.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class ImageButton : ThemedImageButton
    {
        /// <summary>
        /// The default is the double literal 66.0 because WPF checks the default value against the
        /// registered type double, and an int literal would make the registration throw.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            ((Expression<Func<ImageButton, object>>) (o => o.ImageWidth)).GetPropertyNameFromTypedExpression<ImageButton>(),
            typeof (double),
            typeof (ImageButton),
            new FrameworkPropertyMetadata(66.0));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            ((Expression<Func<ImageButton, object>>) (o => o.ImageHeight)).GetPropertyNameFromTypedExpression<ImageButton>(),
            typeof (double),
            typeof (ImageButton),
            new FrameworkPropertyMetadata(66.0));

        /// <summary>
        /// Registered read-only. The public ImageMarginProperty below is taken from this key, so it
        /// must be declared after it for static initialization to find the key already set.
        /// </summary>
        protected static readonly DependencyPropertyKey ImageMarginPropertyKey = DependencyProperty.RegisterReadOnly(
            ((Expression<Func<ImageButton, object>>) (o => o.ImageMargin)).GetPropertyNameFromTypedExpression<ImageButton>(),
            typeof (Thickness),
            typeof (ImageButton),
            new FrameworkPropertyMetadata(new Thickness(20,2,2,2)));

        public static readonly DependencyProperty ImageMarginProperty = ImageMarginPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            ((Expression<Func<ImageButton, object>>) (o => o.CornerRadius)).GetPropertyNameFromTypedExpression<ImageButton>(),
            typeof (CornerRadius),
            typeof (ImageButton),
            new FrameworkPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusLarge)));

        /// <summary>
        /// Width of the image part of the control.
        /// </summary>
        public double ImageWidth {
            get { return (double) GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Height of the image part of the control.
        /// </summary>
        public double ImageHeight {
            get { return (double) GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Margin applied to the image.
        /// </summary>
        public Thickness ImageMargin {
            get { return (Thickness) GetValue(ImageMarginProperty); }
            // Writes through the key, because SetValue with the public read-only property would
            // throw.
            protected set { SetValue(ImageMarginPropertyKey, value); }
        }

        /// <summary>
        /// Corner radius of the button.
        /// </summary>
        public CornerRadius CornerRadius {
            get { return (CornerRadius) GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
