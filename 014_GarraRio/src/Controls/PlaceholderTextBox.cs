using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// A TextBox that displays placeholder text when empty.
    /// </summary>
    internal sealed class PlaceholderTextBox : TextBox
    {
        private TextBox textBox;

        // Using a DependencyProperty as the backing store for PlaceholderTextProperty
        public static DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaceholderTextBox>
              (x => x.PlaceholderText), typeof(string), typeof(PlaceholderTextBox),
                new PropertyMetadata(string.Empty));

        public override void OnApplyTemplate()
        {
            // Template is null until one is applied, and FindName gives null when the template has
            // no PART_TextBox, so textBox can stay null.
            textBox = Template?.FindName(@"PART_TextBox", this) as TextBox;
            base.OnApplyTemplate();
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// Sets keyboard focus on the underlying TextBox and selects all text.
        /// </summary>
        public void FocusAndSelectAll()
        {
            // Does nothing until a template with PART_TextBox has been applied.
            if (textBox == null)
                return;

            textBox.Focus();
            textBox.SelectAll();
        }
    }
}
