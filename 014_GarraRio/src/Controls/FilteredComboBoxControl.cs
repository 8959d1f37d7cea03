/*
 * An editable combo box that narrows and reorders its items as the user types. When the items
 * source changes, it wraps the view's existing filter with its own text filter and installs a
 * shared comparer as the custom sort. The key handlers work as a pair: OnPreviewKeyDown records
 * the text before each key, and OnKeyUp compares against it to decide whether to refilter, open or
 * close the drop-down and auto-select an exact match. AllowSorting and RefreshFilter push the
 * current text and sorting flag into the comparer, then refresh the view.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.AutoCompleteListBox;

namespace GarraRio.Wpf.Controls;

internal sealed class FilteredComboBoxControl : ComboBox
{
    public static readonly DependencyProperty AllowFilterProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<FilteredComboBoxControl>(x => x.AllowFilter),
        typeof(bool),
        typeof(FilteredComboBoxControl),
        new PropertyMetadata(true));

    public static readonly DependencyProperty AllowSortingProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<FilteredComboBoxControl>(x => x.AllowSorting),
        typeof(bool),
        typeof(FilteredComboBoxControl),
        new PropertyMetadata(true, OnAllowSortingChanged));

    /// <summary>
    /// A single instance lives for the whole control and is reused as the CustomSort of every new
    /// items source.
    /// </summary>
    private readonly AutoCompleteListBoxComparer _comparer = new AutoCompleteListBoxComparer();
    /// <summary>
    /// Text as of the last handled edit; Escape restores it, and Tab or Return clears it.
    /// </summary>
    private string _currentText = string.Empty;
    /// <summary>
    /// Text as of the end of the last OnPreviewKeyDown, which OnKeyUp uses to detect whether a key
    /// changed the text.
    /// </summary>
    private string _previousText = string.Empty;
    private System.Predicate<object> _chainedFilter;
    private System.Predicate<object> _innerFilter;

    protected TextBox EditableTextBox => GetTemplateChild("PART_EditableTextBox") as TextBox;

    public bool AllowFilter
    {
        get => (bool)GetValue(AllowFilterProperty);
        set => SetValue(AllowFilterProperty, value);
    }

    private static void OnAllowSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as FilteredComboBoxControl)?.OnAllowSortingChanged(e);
    }

    /// <summary>
    /// Re-sorting needs a view refresh, so the flag is pushed into the comparer first.
    /// </summary>
    private void OnAllowSortingChanged(DependencyPropertyChangedEventArgs e)
    {
        _comparer.SortingEnabled = (bool)e.NewValue;
        RefreshFilter();
    }

    public bool AllowSorting
    {
        get => (bool)GetValue(AllowSortingProperty);
        set => SetValue(AllowSortingProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (Template.FindName("PART_Popup", this) is Popup popup)
        {
            popup.Placement = PlacementMode.Custom;
            popup.CustomPopupPlacementCallback = HandleComboBoxPopup;
        }
    }

    private static CustomPopupPlacement[] HandleComboBoxPopup(Size popupSize, Size targetSize, Point offset)
    {
        // Aligns the popup's right edge with the box's right edge, directly below it; for example,
        // a 120×24 box with a 200-wide popup gives (-80, 24).
        var pt = new Point(targetSize.Width - popupSize.Width, targetSize.Height);
        var place = new CustomPopupPlacement(pt, PopupPrimaryAxis.Vertical);
        return [place];
    }

    protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
    {
        // The old filters are captured before they are overwritten, because they are needed below
        // to restore the old view.
        var previousChained = _chainedFilter;
        var previousInner = _innerFilter;
        if (newValue != null)
        {
            var view = CollectionViewSource.GetDefaultView(newValue);
            var existing = view.Filter;
            _innerFilter = existing;
            // Any filter the view already had must still pass, so this control only narrows that
            // view further.
            _chainedFilter = o => (existing == null || existing(o)) && Filter(o);
            view.Filter = _chainedFilter;
            _comparer.Filter = Text;
            if (view is ListCollectionView listView)
            {
                listView.CustomSort = _comparer;
            }
        }

        if (oldValue != null)
        {
            var view = CollectionViewSource.GetDefaultView(oldValue);
            // The old filter is restored only if the view still holds this control's predicate,
            // which leaves a filter set later by other code untouched.
            if (view != null && previousChained != null && view.Filter == previousChained)
            {
                view.Filter = previousInner;
            }
        }

        base.OnItemsSourceChanged(oldValue, newValue);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Tab:
            case Key.Return:
                IsDropDownOpen = false;
                break;
            case Key.Escape:
                IsDropDownOpen = false;
                SelectedIndex = -1;
                // Escape discards the selection and returns the text to its value after the last
                // handled edit.
                Text = _currentText;
                break;
            default:
                if (e.Key == Key.Down)
                {
                    IsDropDownOpen = true;
                }

                // Other keys are sent to the edit box so that typing reaches the text.
                EditableTextBox?.Focus();
                base.OnPreviewKeyDown(e);
                break;
        }

        _previousText = Text;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Tab:
            case Key.Return:
                ResetComboBox();
                break;
            // Arrow keys only move through the list, so they skip refiltering.
            case Key.Up:
            case Key.Down:
                break;
            default:
                if (Text != _previousText)
                {
                    // The text is saved and put back because refreshing the view can change the
                    // selection and with it Text.
                    var orgText = Text;
                    RefreshFilter();
                    Text = orgText;

                    // If the selected item no longer matches the typed text, it is dropped so the
                    // selection does not overwrite what was typed.
                    if (SelectedIndex != -1 && Text != Items[SelectedIndex]?.ToString())
                    {
                        SelectedIndex = -1;
                        Text = orgText;
                    }

                    if (Items.Count == 0)
                    {
                        IsDropDownOpen = false;
                    }
                    else
                    {
                        IsDropDownOpen = true;
                        EditableTextBox?.Focus();
                    }

                    if (EditableTextBox != null)
                    {
                        // Clears any highlighted text and moves the caret to the end, so the next
                        // keystroke appends.
                        EditableTextBox.Select(0, 0);
                        EditableTextBox.SelectionStart = Text.Length;
                    }
                }

                for (var i = 0; i < Items.Count; i++)
                {
                    // The comparison ignores case and surrounding spaces, so "apple " selects
                    // "Apple"; if several items match, the last one wins.
                    if (Text.ToLowerInvariant().Trim().Equals(Items[i]?.ToString()?.ToLowerInvariant().Trim() ?? ""))
                    {
                        SelectedIndex = i;
                    }
                }

                base.OnKeyUp(e);
                _currentText = Text;
                break;
        }
    }

    public void RefreshFilter()
    {
        if (ItemsSource == null)
        {
            return;
        }

        // The comparer gets the text before the refresh, so the sort and the filter use the same
        // text.
        _comparer.Filter = Text;
        if (CollectionViewSource.GetDefaultView(ItemsSource) is ListCollectionView view)
        {
            view.Refresh();
        }
    }

    private void ResetComboBox()
    {
        _currentText = string.Empty;
        RefreshFilter();
    }

    private bool Filter(object obj)
    {
        // Filtering can be switched off, so the whole list shows.
        if (!AllowFilter)
        {
            return true;
        }

        if (obj == null)
        {
            return false;
        }

        if (Text.Length == 0)
        {
            return true;
        }

        // A case-insensitive substring match, so "ap" keeps "Grape".
        return obj.ToString()!.ToLower().Contains(Text.ToLower());
    }
}
