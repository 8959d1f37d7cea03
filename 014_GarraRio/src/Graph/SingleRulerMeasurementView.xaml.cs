/*
 * Binds two calculator text boxes to a single-ruler measurement view model and keeps an input
 * box's text selected in full. Each time the data context becomes that view model, FirstValue and
 * SecondValue get their value from First or Second, and their range from Range. Loading
 * re-attaches the handlers and replays the current data context. Unloading detaches them and
 * clears the four bindings. The focus, text and selection handlers share one flag recording
 * whether the whole text was selected.
 */
using System;
using System.Linq;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Graph;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.ViewModels.Graph;

/// <summary>
/// Interaction logic for SingleRulerMeasurementView.xaml
/// </summary>
internal sealed partial class SingleRulerMeasurementView : UserControl
{
    /// <summary>
    /// Set when the handlers select the whole input text and cleared when focus leaves; TextChanged
    /// reads it.
    /// </summary>
    private bool m_allTextSelected;

    public SingleRulerMeasurementView()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
        Unloaded += Unload;
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing before adding keeps one subscription per event, because removing a handler that
        // is not attached does nothing.
        DataContextChanged -= OnDataContextChanged;
        DataContextChanged += OnDataContextChanged;
        Unloaded -= Unload;
        Unloaded += Unload;

        // Replays the current DataContext as a change from null, so the bindings are rebuilt after
        // Unload cleared them, even if DataContext stayed the same.
        OnDataContextChanged(this, new DependencyPropertyChangedEventArgs(DataContextProperty, null, DataContext));
    }

    private void Unload(object sender, RoutedEventArgs e)
    {
        DataContextChanged -= OnDataContextChanged;

        // Clear bindings, just in case...
        BindingOperations.ClearBinding(this.FirstValue, CalculatorTextBox.ValueSourceProperty);
        BindingOperations.ClearBinding(this.FirstValue, CalculatorTextBox.RangeSourceProperty);
        BindingOperations.ClearBinding(this.SecondValue, CalculatorTextBox.ValueSourceProperty);
        BindingOperations.ClearBinding(this.SecondValue, CalculatorTextBox.RangeSourceProperty);

        Unloaded -= Unload;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context, null included, leaves existing bindings as they are.
        if (e.NewValue is not SingleRulerMeasurementViewModel srmVm)
        {
            return;
        }

        this.FirstValue.SetBinding(CalculatorTextBox.ValueSourceProperty, new Binding
        {
            Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.First)),
            Source = srmVm,
        });

        this.FirstValue.SetBinding(CalculatorTextBox.RangeSourceProperty, new Binding
        {
            Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Range)),
            Source = srmVm,
        });

        this.SecondValue.SetBinding(CalculatorTextBox.ValueSourceProperty, new Binding
        {
            Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Second)),
            Source = srmVm,
        });

        // Both boxes take their range from the same Range property.
        this.SecondValue.SetBinding(CalculatorTextBox.RangeSourceProperty, new Binding
        {
            Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Range)),
            Source = srmVm,
        });
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        this.InputTextBox.SelectAll();
        this.m_allTextSelected = true;
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        this.InputTextBox.Select(0, 0);
        this.m_allTextSelected = false;
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // While the flag is false, for example when text is set without focus, the new text is
        // selected in full.
        if (!this.m_allTextSelected)
        {
            this.InputTextBox.SelectAll();
        }
    }

    private void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox &&
            textBox.SelectionLength < textBox.Text.Length)
        {
            // Only a partial selection in an unfocused box is widened, so a focused user can still
            // select part of the text.
            if (!textBox.IsFocused)
            {
                textBox.SelectAll();
                this.m_allTextSelected = true;
            }
        }
    }
}
