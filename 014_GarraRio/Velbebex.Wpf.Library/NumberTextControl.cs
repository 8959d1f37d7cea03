/*
 * Shows a header line above a bold value line, each a text block bound to a dependency property of
 * the control itself. Setting Header or Value, in code or through a binding, updates the shown
 * text with no further call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Velbebex.Wpf.Library
{
    /// <summary>A value shown as text under its header.</summary>
    public class NumberTextControl : UserControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(NumberTextControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Typed object so any value can be shown; the binding turns it into text, and the null
        /// default shows an empty line.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(NumberTextControl), new PropertyMetadata(null));

        public NumberTextControl()
        {
            var header = new TextBlock();
            // Source = this binds to the control's own property, not to whatever DataContext a
            // parent supplies.
            header.SetBinding(TextBlock.TextProperty, new Binding(nameof(Header)) { Source = this });
            var value = new TextBlock { FontWeight = FontWeights.Bold };
            value.SetBinding(TextBlock.TextProperty, new Binding(nameof(Value)) { Source = this });
            var panel = new StackPanel();
            panel.Children.Add(header);
            panel.Children.Add(value);
            Content = panel;
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
