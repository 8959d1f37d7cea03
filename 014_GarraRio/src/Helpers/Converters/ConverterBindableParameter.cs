using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Lets the main binding be written as element content in XAML.
    /// </summary>
    [ContentProperty("Binding")]
    internal sealed class ConverterBindableParameter : MarkupExtension
    {
        public Binding Binding { get; set; }

        public BindingMode Mode { get; set; }

        public IValueConverter? Converter { get; set; }

        public Binding? ConverterParameter { get; set; }

        public ConverterBindableParameter()
        {
            
        }

        public ConverterBindableParameter(string path)
        {
            Binding = new Binding(path);
        }

        public ConverterBindableParameter(Binding binding)
        {
            Binding = binding;
        }
        
        /// <summary>
        /// This converter acts as a wrapper for converter with single known parameter.
        /// It allows converter creation specified as a XAML data, which can provide one
        /// additional parameter in a form of a binding.
        /// 
        /// Since standard implementation receives only a single parameter, and it is ready
        /// to accept only typed parameter (not a MultiBinding syntax parameter) this converter
        /// create boundle to receive two parameter on each convert:
        /// 
        ///  * first parameter is a main Binding value of the XAML configuration
        ///  * second parameter IS OPTIONAL converter parameter
        ///    
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = new MultiBinding();

            // Mode is copied onto the main binding, replacing whatever mode it already had.
            Binding.Mode = Mode;
            converter.Bindings.Add(Binding);
            
            if (ConverterParameter != null)
            {
                // The parameter source is only read, never written back by ConvertBack.
                ConverterParameter.Mode = BindingMode.OneWay;
                converter.Bindings.Add(ConverterParameter);
            }

            // A new wrapper per ProvideValue call, so the parameter it caches belongs to this one
            // markup use.
            var multiConverter = new ParameterizedMultiConverter
            {
                InnerConverter = Converter
            };
            converter.Converter = multiConverter;
            
            // The result is whatever the MultiBinding yields for this target, so this extension
            // behaves like a plain binding.
            return converter.ProvideValue(serviceProvider);
        }

        [ContentProperty("Converter")]
        private class ParameterizedMultiConverter : IMultiValueConverter
        {
            public IValueConverter? InnerConverter { get; set; }

            /// <summary>
            /// Holds the last parameter value from Convert so that ConvertBack can pass the same
            /// parameter to the inner converter.
            /// </summary>
            private object? converterParameter;
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // With no inner converter the main value passes through and any parameter is
                // ignored.
                if (InnerConverter == null)
                {
                    return values[0];
                }

                // With only the main binding the cached parameter is not updated and stays null.
                if (values.Length > 1)
                {
                    converterParameter = values[1];
                }

                return InnerConverter.Convert(values[0], targetType, converterParameter, culture);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                if (InnerConverter == null)
                {
                    return new[] { value };
                }

                // Only the main binding gets a value back; the parameter binding is one-way.
                return new object[] { InnerConverter.ConvertBack(value, targetTypes[0], converterParameter, culture) };
            }
        }
    }
}
