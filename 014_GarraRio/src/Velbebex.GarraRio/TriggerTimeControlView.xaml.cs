#nullable enable
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// Interaction logic for RulerCrossingPointsView.xaml
/// </summary>
internal sealed class RulerCrossingPointsView : UserControl, System.Windows.Markup.IComponentConnector
{
    private TextBox? _selectedTextBox;

    internal TextBox ValueBox;

    internal Rectangle RulerGridBottomLine;

    private bool _contentLoaded;

    public RulerCrossingPointsView()
    {
        InitializeComponent();
    }

    private void OnTextBoxGotFocus(
		object sender,
		RoutedEventArgs args)
    {
        TextBox? textBox = sender as TextBox;
        if (textBox == null) return;
        textBox.SelectAll();
        _selectedTextBox = textBox;
    }

    private void OnTextBoxLostFocus(
		object sender,
		RoutedEventArgs args)
    {
        if (!(sender is TextBox)) return;
        ValueBox.Select(0, 0);
        _selectedTextBox = null;
    }

    private void OnTextBoxTextChanged(
		object sender,
		TextChangedEventArgs args)
    {
        TextBox? textBox = sender as TextBox;
        if (textBox == null) return;
        if (_selectedTextBox == textBox)
        {
            ValueBox.SelectAll();
        }
    }

    private void OnTextBoxSelectionChanged(
		object sender,
		RoutedEventArgs args)
    {
        TextBox? textBox = sender as TextBox;
        if (textBox != null && textBox.SelectionLength < textBox.Text.Length)
        {
            if (textBox.IsFocused)
            {
                textBox.SelectAll();
                _selectedTextBox = textBox;
            }
        }
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new System.Uri(Lookups.StringTable.GetString(50676), System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    /// <summary>
    /// _CreateDelegate
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    internal System.Delegate _CreateDelegate(
        System.Type delegateType,
        string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    /// <summary>
    /// Connect
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(
		int connectionId,
		object target)
    {
        switch ((connectionId))
        {
            case 1:
                ((TextBox)(target)).GotFocus += OnTextBoxGotFocus;
                ((TextBox)(target)).LostFocus += OnTextBoxLostFocus;
                ((TextBox)(target)).TextChanged += OnTextBoxTextChanged;
                ((TextBox)(target)).SelectionChanged += OnTextBoxSelectionChanged;
                break;
            case 2:
                ((TextBox)(target)).GotFocus += OnTextBoxGotFocus;
                ((TextBox)(target)).LostFocus += OnTextBoxLostFocus;
                ((TextBox)(target)).TextChanged += OnTextBoxTextChanged;
                ((TextBox)(target)).SelectionChanged += OnTextBoxSelectionChanged;
                break;
            case 3:
                ValueBox = (TextBox)(target);
                ValueBox.GotFocus += OnTextBoxGotFocus;
                ValueBox.LostFocus += OnTextBoxLostFocus;
                ValueBox.TextChanged += OnTextBoxTextChanged;
                ValueBox.SelectionChanged += OnTextBoxSelectionChanged;
                break;
            case 4:
                RulerGridBottomLine = (Rectangle)(target);
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
