using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Simple border to show field has error.
    /// </summary>
    /// <seealso cref="Border" />
    internal sealed class ErrorBorder : Border
    {
        /// <summary>
        /// The teal themed colour of the border.
        /// </summary>
        private readonly static Velbebex.Common.Types.Drawing.Color TealColour = ThemeArgs.Theme0.ToResourcedHTMLColour();

        /// <summary>
        /// The red themed colour of the border.
        /// </summary>
        readonly static Velbebex.Common.Types.Drawing.Color RedColour = ThemeArgs.Theme9.ToResourcedHTMLColour();

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> for the <see cref="ValidColor"/> property.
        /// </summary>
        public static readonly DependencyProperty ValidColorProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(c => c.ValidColor), typeof(SolidColorBrush), typeof(ErrorBorder), new PropertyMetadata(new SolidColorBrush(new System.Windows.Media.Color { A = TealColour.A, R = TealColour.R, G = TealColour.G, B = TealColour.B })));

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> for the <see cref="ErrorColor"/> property.
        /// </summary>
        public static readonly DependencyProperty ErrorColorProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(c => c.ErrorColor), typeof(SolidColorBrush), typeof(ErrorBorder), new PropertyMetadata(new SolidColorBrush(new System.Windows.Media.Color { A = RedColour.A, R = RedColour.R, G = RedColour.G, B = RedColour.B })));

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> for the <see cref="HasError"/> property.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(c => c.HasError), typeof(bool), typeof(ErrorBorder));

        /// <summary>
        /// Gets or sets the color of a valid error (teal).
        /// </summary>
        /// <value>
        /// The color of the valid.
        /// </value>
        public SolidColorBrush ValidColor
        {
            // The default is one brush built from a theme colour resolved when the type
            // initializes. Every ErrorBorder without a local value shares that brush instance.
            get { return (SolidColorBrush)GetValue(ValidColorProperty); }
            set { SetValue(ValidColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the error color of a invalid error (red).
        /// </summary>
        /// <value>
        /// The color of the error.
        /// </value>
        public SolidColorBrush ErrorColor
        {
            // Built like the ValidColor default, from the other theme colour. Changing the theme
            // afterwards does not change this default, since the colour is read only once.
            get { return (SolidColorBrush)GetValue(ErrorColorProperty); }
            set { SetValue(ErrorColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has an error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            // Defaults to false. This class only stores the flag; nothing here switches the border
            // colour on it.
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }
    }
}
