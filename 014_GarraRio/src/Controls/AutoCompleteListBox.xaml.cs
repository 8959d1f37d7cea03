/*
 * A WPF user control that pairs a text entry box with a filtered list shown in a popup, plus a
 * hidden popup button that displays the current choice. Typed text goes into FilteredCombo to
 * narrow the list. Picking a list entry writes its name back into the text box and sets the
 * SelectedItem dependency property, whose change callback keeps the list selection, button caption
 * and text in step. Private flags prevent re-entry: DoNotApply stops the echo of a chosen name
 * from re-filtering, and SyncingSelection keeps a programmatic selection from closing the popup. A
 * mouse selection waits for the next mouse-up to close the popup, and Dispose detaches the
 * handlers that the constructor attaches.
 */
namespace GarraRio.Wpf.Controls
{
    using GarraRio.Wpf.Helpers.Definitions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AutoCompleteListBox.xaml
    /// </summary>
    internal sealed partial class AutoCompleteListBox : UserControl, IDisposable
    {
        /// <summary>
        /// Set on each preview mouse-down inside the popup. It is true when the press came from a
        /// stylus; in that case a selection closes the popup at once instead of waiting for
        /// mouse-up.
        /// </summary>
        bool StylusDown = false;
        /// <summary>
        /// Raised while a selected item's name is being written into the text box, so that
        /// TextChanged does not feed that name back into FilteredCombo as a filter.
        /// </summary>
        bool DoNotApply = false;
        /// <summary>
        /// Pending-close flag. When true, the next preview mouse-up inside the popup closes it and
        /// is marked handled; ClosePopupIfPending clears the flag.
        /// </summary>
        bool mouseSourcePreventClosure = false;
        /// <summary>
        /// True while the Opened handler selects the list entry that matches SelectedItem.
        /// SelectionChanged then still updates the text and SelectedItem but leaves the popup open.
        /// </summary>
        bool SyncingSelection = false;

        /// <summary>
        /// DataContext is the control itself, so its XAML bindings and the two command bindings
        /// below resolve against its own properties. The clear button starts disabled because
        /// nothing is selected yet.
        /// </summary>
        public AutoCompleteListBox()
        {
            InitializeComponent();
            DataContext = this;
            SetupEvents(true);
            ClearBtn.IsEnabled = false;
            // These bindings are by path only, so they depend on DataContext = this having been
            // set just above.
            AddNewButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(AddCommand)));
            DeleteButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(DeleteCommand)));
        }

        #region Event handlers

        /// <summary>
        /// Passing true attaches the eight handlers and passing false detaches the same eight;
        /// Dispose uses false. The Popup.Child handlers need the popup content that
        /// InitializeComponent creates before the constructor calls this.
        /// </summary>
        private void SetupEvents(bool setup)
        {
            if (setup)
            {
                this.NotComboPopupTextEntryBox.MouseDoubleClick += this.TextEntryBoxMouseDoubleClick2;
                this.Popup.Child.PreviewMouseUp += this.TextEntryBox_PreviewMouseUp;
                this.Popup.Opened += this.AutoCompleteListBox_Opened;
                this.NotComboPopupTextEntryBox.KeyUp += this.TextEntryBoxKeyUp;
                this.ClearBtn.Click += this.ClearBtn_Click;
                this.NotComboPopupTextEntryBox.TextChanged += new TextChangedEventHandler(this.NotComboPopupTextEntryBox_TextChanged);
                this.Popup.Child.PreviewMouseDown += this.Child_PreviewMouseDown;
                this.NotComboListView.SelectionChanged += this.NotComboListView_SelectionChanged;
            }
            else
            {
                this.NotComboPopupTextEntryBox.MouseDoubleClick -= this.TextEntryBoxMouseDoubleClick2;
                this.ClearBtn.Click -= this.ClearBtn_Click;
                this.Popup.Child.PreviewMouseUp -= this.TextEntryBox_PreviewMouseUp;
                // Removing a freshly created delegate still works, because delegate equality
                // compares the target and method, not the delegate instance.
                this.NotComboPopupTextEntryBox.TextChanged -= new TextChangedEventHandler(this.NotComboPopupTextEntryBox_TextChanged);
                this.Popup.Opened -= this.AutoCompleteListBox_Opened;
                this.NotComboPopupTextEntryBox.KeyUp -= this.TextEntryBoxKeyUp;
                this.NotComboListView.SelectionChanged -= this.NotComboListView_SelectionChanged;
                this.Popup.Child.PreviewMouseDown -= this.Child_PreviewMouseDown;
            }
        }

        /// <summary>
        /// On Return, if the filter has narrowed the list to exactly one entry, that entry becomes
        /// SelectedItem. With zero or several visible entries, Return is swallowed and nothing
        /// changes.
        /// </summary>
        private void TextEntryBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (NotComboListView.Items.Count == 1)
                {
                    // Items reflects the filtered view, so with a count of 1, Items[0] is the only
                    // entry still visible.
                    this.SelectedItem = (Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem)NotComboListView.Items[0];
                }
            }
        }

        /// <summary>
        /// Runs each time the popup opens. It first re-syncs the list selection to SelectedItem by
        /// matching on Name, since ItemsSource may hold a different instance with the same name;
        /// SyncingSelection keeps that step from closing the popup. If an entry is then selected,
        /// it shows the full list, puts the entry's name in the text box and scrolls to it. Focus
        /// always ends in the text box.
        /// </summary>
        private void AutoCompleteListBox_Opened(object? sender, EventArgs e)
        {
            if (this.SelectedItem != null && this.NotComboListView.SelectedItem == null)
            {
                // Find returns the first entry whose Name equals SelectedItem.Name, so among
                // duplicate names the earliest wins. Cast requires a non-null ItemsSource that
                // holds only the list item type.
                Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem? x = Enumerable.ToList(this.ItemsSource.Cast<Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem>()).Find(this.ItemMatchesSelectedItem);
                if (x != null)
                {
                    this.SyncingSelection = true;
                    this.NotComboListView.SelectedItem = x;
                    this.SyncingSelection = false;
                }
            }

            if (this.NotComboListView.SelectedItem != null)
            {
                // Filtering is switched off while the filter text is emptied and refreshed, so the
                // whole list is offered; it is switched back on below.
                FilteredCombo.AllowFilter = false;
                FilteredCombo.Text = string.Empty;
                FilteredCombo.RefreshFilter();
                Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem? autoCompleteListBoxListItem = NotComboListView.SelectedItem as Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem;
                if (autoCompleteListBoxListItem != null)
                {
                    // This text write also reaches FilteredCombo through TextChanged, but at this
                    // point its filtering is still off.
                    NotComboPopupTextEntryBox.Text = autoCompleteListBoxListItem.Name;
                    SelectedItem = (Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem)NotComboListView.SelectedItem;
                }
                // Filtering comes back only when AllowFilter is true and the control is not a
                // SimpleList, which agrees with OnSimpleListChanged forcing it off.
                FilteredCombo.AllowFilter = this.AllowFilter && !this.SimpleList;
                this.NotComboListView.ScrollIntoView(this.NotComboListView.SelectedItem);
            }
            this.NotComboPopupTextEntryBox.Focus();
        }

        /// <summary>
        /// Resets the control to "nothing selected": empty text, ValueWhenNull on the button, and
        /// SelectedItem null, which also runs the null branch of OnSelectedItemChanged. The list
        /// selection is cleared and the list is scrolled back to its first entry.
        /// </summary>
        private void ClearBtn_Click(object? sender, RoutedEventArgs e)
        {
            NotComboPopupTextEntryBox.Text = string.Empty;
            PopupButtonHidden.Content = this.ValueWhenNull;
            SelectedItem = null;
            NotComboListView.SelectedItem = null;
            if (NotComboListView.Items.Count > 0)
            {
                this.NotComboListView.ScrollIntoView(this.NotComboListView.Items[0]);
            }
        }

        /// <summary>
        /// Selecting all the typed text on double-click lets the user replace it in one step.
        /// </summary>
        private void TextEntryBoxMouseDoubleClick2(object? sender, MouseButtonEventArgs e)
        {
            NotComboPopupTextEntryBox.SelectAll();
        }

        /// <summary>
        /// Every text change updates FilterString. Only changes made while DoNotApply is clear are
        /// also pushed to FilteredCombo and re-filter the list. OnFilterStringChanged writes back
        /// the same text, so the text value does not change again.
        /// </summary>
        private void NotComboPopupTextEntryBox_TextChanged(object? sender, TextChangedEventArgs e)
        {
            TextBox? textBox = sender as TextBox;
            if (textBox != null)
            {
                if (!this.DoNotApply)
                {
                    FilteredCombo.Text = textBox.Text;
                    FilteredCombo.RefreshFilter();
                }
                FilterString = NotComboPopupTextEntryBox.Text;
            }
        }

        /// <summary>
        /// Records whether the press came from a stylus and whether it hit the element showing the
        /// current SelectedItem. The DataContext is read from either a FrameworkElement or a
        /// FrameworkContentElement, since both carry one but share no base type that exposes it.
        /// Clicking the entry that is already selected raises no SelectionChanged, so the flag set
        /// here is what lets the following mouse-up close the popup.
        /// </summary>
        private void Child_PreviewMouseDown(object? sender, MouseButtonEventArgs e)
        {
            StylusDown = e.StylusDevice != null;
            object? dataContext = null;
            FrameworkElement? content = e.OriginalSource as FrameworkElement;
            if (content == null)
            {
                if (e.OriginalSource is FrameworkContentElement)
                {
                    dataContext = ((FrameworkContentElement)e.OriginalSource).DataContext;
                }
            }
            else
            {
                dataContext = content.DataContext;
            }

            // Reference comparison: only the exact SelectedItem instance counts as a hit.
            if (dataContext != null && dataContext == SelectedItem)
            {
                mouseSourcePreventClosure = true;
            }
        }

        /// <summary>
        /// Handles a new list selection; clearing the selection to null does nothing here. The
        /// item's name goes into the text box without re-filtering, is shown on the popup button,
        /// and the item becomes SelectedItem. The popup stays open during SyncingSelection. With a
        /// mouse button still held and no stylus, closing waits until mouse-up. Otherwise, for
        /// example after a keyboard or stylus selection, the popup closes immediately.
        /// </summary>
        private void NotComboListView_SelectionChanged(object? sender, RoutedEventArgs e)
        {
            ListView? listview = sender as ListView;
            Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem? autoCompleteListBoxListItem = ((listview != null) ? listview.SelectedItem : null) as Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem;
            if (autoCompleteListBoxListItem != null)
            {
                this.DoNotApply = true;
                if (autoCompleteListBoxListItem != null)
                {
                    NotComboPopupTextEntryBox.Text = autoCompleteListBoxListItem.Name;
                }
                else
                {
                    NotComboPopupTextEntryBox.Text = null;
                }

                this.DoNotApply = false;

                // Read back from the text box, so the button caption equals the item's Name.
                PopupButtonHidden.Content = NotComboPopupTextEntryBox.Text;

                if (listview != null)
                {
                    // This triggers OnSelectedItemChanged, which sets the list's SelectedItem to
                    // this same item.
                    SelectedItem = listview.SelectedItem as Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem;
                }

                if (!this.SyncingSelection)
                {
                    // a mouse selection closes the popup on mouse up
                    if (!StylusDown && (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed))
                    {
                        // Closing is deferred; TextEntryBox_PreviewMouseUp closes the popup on
                        // release and marks that mouse-up handled.
                        mouseSourcePreventClosure = true;
                        return;
                    }

                    this.Popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Preview mouse-up anywhere in the popup content. If a close was queued by the mouse-down
        /// or selection handler, the popup closes and the event is marked handled so nothing
        /// beneath reacts to it.
        /// </summary>
        private void TextEntryBox_PreviewMouseUp(object? sender, MouseButtonEventArgs e)
        {
            if (ClosePopupIfPending())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true only when a close was pending. The flag is cleared before closing, so each
        /// queued close happens once.
        /// </summary>
        private bool ClosePopupIfPending()
        {
            if (!mouseSourcePreventClosure)
            {
                return false;
            }

            mouseSourcePreventClosure = false;
            this.Popup.IsOpen = false;
            return true;
        }

        #endregion Event handlers

        #region Public properties

        /// <summary>
        /// Source of the list entries. It is handed to FilteredCombo by the change callback rather
        /// than bound directly, and the Opened handler expects every element to be the list item
        /// type.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnItemsSourceChanged(e);
            }
        }

        /// <summary>
        /// If filtering is on, it is turned off while FilteredCombo receives the new source and
        /// turned back on afterwards. Each toggle passes through OnAllowFilterChanged, so
        /// FilteredCombo.AllowFilter follows it.
        /// </summary>
        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.AllowFilter)
            {
                this.AllowFilter = false;
                this.FilteredCombo.ItemsSource = (IEnumerable)e.NewValue;
                this.AllowFilter = true;
            }
            else
            {
                this.FilteredCombo.ItemsSource = (IEnumerable)e.NewValue;
            }
        }

        /// <summary>
        /// The setter enables or disables the clear button and empties the text for null before
        /// storing the value. Bindings and direct SetValue calls skip this wrapper, which is why
        /// OnSelectedItemChanged repeats those steps.
        /// </summary>
        public Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem SelectedItem
        {
            get { return (Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem)GetValue(SelectedItemProperty); }
            set
            {
                if (value == null)
                {
                    this.ClearBtn.IsEnabled = false;
                    this.NotComboPopupTextEntryBox.Text = string.Empty;
                }
                else
                {
                    this.ClearBtn.IsEnabled = true;
                }
                this.SetValue(SelectedItemProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(null, OnSelectedItemChanged));

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnSelectedItemChanged(e);
            }
        }

        /// <summary>
        /// Keeps the visible parts in step with SelectedItem. For null, it clears FilterString,
        /// which empties the text box through OnFilterStringChanged, clears the list selection,
        /// shows ValueWhenNull and scrolls to the first entry. For an item, it selects that
        /// instance in the list and shows its Name on the button and in the text box.
        /// </summary>
        private void OnSelectedItemChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                FilterString = string.Empty;
                this.ClearBtn.IsEnabled = false;
                this.NotComboListView.SelectedItem = null;
                this.NotComboListView.SelectedIndex = -1;
                this.NotComboPopupTextEntryBox.Text = string.Empty;
                this.PopupButtonHidden.Content = this.ValueWhenNull;
                if (this.NotComboListView.Items.Count > 0)
                {
                    this.NotComboListView.ScrollIntoView(this.NotComboListView.Items[0]);
                }
            }
            else
            {
                Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem item = (Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem)e.NewValue;
                this.NotComboListView.SelectedItem = item;
                this.PopupButtonHidden.Content = item.Name;
                this.NotComboPopupTextEntryBox.Text = item.Name;
            }
        }

        /// <summary>
        /// Caption shown on the popup button while nothing is selected; the default is an empty
        /// string.
        /// </summary>
        public string ValueWhenNull
        {
            get { return (string)this.GetValue(ValueWhenNullProperty); }
            set
            {
                this.SetValue(ValueWhenNullProperty, value);
            }
        }

        public static readonly DependencyProperty ValueWhenNullProperty =
            DependencyProperty.Register(
                nameof(ValueWhenNull),
                typeof(string),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(String.Empty, OnValueWhenNullChanged));

        private static void OnValueWhenNullChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnValueWhenNullChanged(e);
            }
        }

        /// <summary>
        /// A new non-null caption is shown at once only when nothing is selected; otherwise it
        /// takes effect the next time the selection is cleared.
        /// </summary>
        private void OnValueWhenNullChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (this.SelectedItem == null)
                {
                    this.PopupButtonHidden.Content = (string)e.NewValue;
                }
            }
        }

        public static readonly DependencyProperty OverrideWidthOfPopupProperty =
            DependencyProperty.Register(
                nameof(OverrideWidthOfPopup),
                typeof(bool),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(false));

        public bool OverrideWidthOfPopup
        {
            get { return (bool)GetValue(OverrideWidthOfPopupProperty); }
            set
            {
                SetValue(OverrideWidthOfPopupProperty, value);
            }
        }

        public static readonly DependencyProperty IconResourceIdProperty =
            DependencyProperty.Register(
                nameof(IconResourceId),
                typeof(string),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(""));

        public string IconResourceId
        {
            get { return (string)GetValue(IconResourceIdProperty); }
            set
            {
                SetValue(IconResourceIdProperty, value);
            }
        }

        /// <summary>
        /// True when IconResourceId is neither null nor empty; this is computed on read and is not
        /// a dependency property.
        /// </summary>
        public bool ShowIcons
        {
            get { return string.IsNullOrEmpty(IconResourceId) == false; }
        }

        /// <summary>
        /// The default is taken from a new Dimensions instance's AutoCompleteListBoxItemWidth and
        /// evaluated once, when the property is registered.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
                    DependencyProperty.Register(
                        nameof(PopupWidth),
                        typeof(double),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata((double)new Dimensions().AutoCompleteListBoxItemWidth));

        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set
            {
                SetValue(PopupWidthProperty, value);
            }
        }

        /// <summary>
        /// PopupWidth minus a fixed amount read from Converters.ValueTable, recomputed on each
        /// read.
        /// </summary>
        public double RowItemWidth
        {
            get { return this.PopupWidth - Converters.ValueTable.GetDouble(59); }
        }

        public static readonly DependencyProperty ShowAddButtonProperty =
            DependencyProperty.Register(
                nameof(ShowAddButton),
                typeof(bool),
                typeof(AutoCompleteListBox),
                new PropertyMetadata(true, OnShowAddButtonChanged));

        public bool ShowAddButton
        {
            get { return (bool)GetValue(ShowAddButtonProperty); }
            set
            {
                SetValue(ShowAddButtonProperty, value);
            }
        }

        private static void OnShowAddButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnShowAddButtonChanged(e);
            }

            return;
        }

        /// <summary>
        /// True maps to Visible and false to Collapsed, which also removes the button from layout.
        /// SimpleList collapses this button too, and a later change to true makes it visible again.
        /// </summary>
        private void OnShowAddButtonChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if ((bool)e.NewValue)
                {
                    this.AddNewButton.Visibility = Visibility.Visible;
                }
                else
                {
                    this.AddNewButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool ShowDeleteButton
        {
            get { return (bool)GetValue(ShowDeleteButtonProperty); }
            set
            {
                SetValue(ShowDeleteButtonProperty, value);
            }
        }

        public static readonly DependencyProperty ShowDeleteButtonProperty =
                    DependencyProperty.Register(
                        nameof(ShowDeleteButton),
                        typeof(bool),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata(true, OnShowDeleteButtonChanged));

        private static void OnShowDeleteButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnShowDeleteButtonChanged(e);
            }
        }

        /// <summary>
        /// Same mapping as the add button: true shows DeleteButton, false collapses it. SimpleList
        /// also collapses it.
        /// </summary>
        private void OnShowDeleteButtonChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if ((bool)e.NewValue)
                {
                    this.DeleteButton.Visibility = Visibility.Visible;
                }
                else
                {
                    this.DeleteButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool AllowFilter
        {
            get { return (bool)GetValue(AllowFilterProperty); }
            set
            {
                SetValue(AllowFilterProperty, value);
            }
        }

        public static readonly DependencyProperty AllowFilterProperty =
                    DependencyProperty.Register(
                        nameof(AllowFilter),
                        typeof(bool),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata(true, OnAllowFilterChanged));

        private static void OnAllowFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnAllowFilterChanged(e);
            }
        }

        /// <summary>
        /// Mirrors the value into FilteredCombo. The Opened handler and OnSimpleListChanged also
        /// write FilteredCombo.AllowFilter directly, so that value can differ from this property.
        /// </summary>
        private void OnAllowFilterChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if ((bool)e.NewValue)
                {
                    this.FilteredCombo.AllowFilter = true;
                }
                else
                {
                    this.FilteredCombo.AllowFilter = false;
                }
            }
        }

        public bool AllowSorting
        {
            get { return (bool)GetValue(AllowSortingProperty); }
            set
            {
                SetValue(AllowSortingProperty, value);
            }
        }

        public static readonly DependencyProperty AllowSortingProperty =
                    DependencyProperty.Register(
                        nameof(AllowSorting),
                        typeof(bool),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata(true, OnAllowSortingChanged));

        private static void OnAllowSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnAllowSortingChanged(e);
            }
        }

        /// <summary>
        /// Forwarded as-is; the control itself does no sorting.
        /// </summary>
        private void OnAllowSortingChanged(DependencyPropertyChangedEventArgs e)
        {
            this.FilteredCombo.AllowSorting = (bool)e.NewValue;
        }

        public bool SimpleList
        {
            get { return (bool)GetValue(SimpleListProperty); }
            set
            {
                SetValue(SimpleListProperty, value);
            }
        }

        public static readonly DependencyProperty SimpleListProperty =
                    DependencyProperty.Register(
                        nameof(SimpleList),
                        typeof(bool),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata(false, OnSimpleListChanged));

        private static void OnSimpleListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnSimpleListChanged(e);
            }
        }

        /// <summary>
        /// When set to true, the control becomes a plain pick list: filtering is off, and the text
        /// box and the add, delete and clear buttons are collapsed. Setting it back to false
        /// restores none of these.
        /// </summary>
        private void OnSimpleListChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if ((bool)e.NewValue)
                {
                    this.FilteredCombo.AllowFilter = false;
                    this.NotComboPopupTextEntryBox.Visibility = Visibility.Collapsed;
                    this.AddNewButton.Visibility = Visibility.Collapsed;
                    this.DeleteButton.Visibility = Visibility.Collapsed;
                    this.ClearBtn.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Mirrors the text box in both directions: typing updates it, and setting it from outside
        /// writes the text box, which re-filters through TextChanged.
        /// </summary>
        public string FilterString
        {
            get { return (string)GetValue(FilterStringProperty); }
            set
            {
                SetValue(FilterStringProperty, value);
            }
        }

        public static readonly DependencyProperty FilterStringProperty =
                    DependencyProperty.Register(
                        nameof(FilterString),
                        typeof(string),
                        typeof(AutoCompleteListBox),
                        new PropertyMetadata(string.Empty, OnFilterStringChanged));

        private static void OnFilterStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteListBox? autoCompleteListBox = d as AutoCompleteListBox;
            if (autoCompleteListBox != null)
            {
                autoCompleteListBox.OnFilterStringChanged(e);
            }
        }

        /// <summary>
        /// Writing the text box here raises TextChanged. Unless DoNotApply is set, that pushes the
        /// new text into FilteredCombo.
        /// </summary>
        private void OnFilterStringChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                this.NotComboPopupTextEntryBox.Text = (string)e.NewValue;
            }
        }

        /// <summary>
        /// Command run by the add button through the binding set in the constructor. It has no
        /// default, so the button has no command until one is supplied.
        /// </summary>
        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set
            {
                SetValue(AddCommandProperty, value);
            }
        }

        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register(
                nameof(AddCommand),
                typeof(ICommand),
                typeof(AutoCompleteListBox));

        /// <summary>
        /// Command run by the delete button through the constructor's binding; it also has no
        /// default.
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set
            {
                SetValue(DeleteCommandProperty, value);
            }
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(
                nameof(DeleteCommand),
                typeof(ICommand),
                typeof(AutoCompleteListBox));
        #endregion Public properties
        /// <summary>
        /// Detaches the handlers attached in the constructor. Afterwards the control no longer
        /// reacts to typing, Return, the clear button, list selection or the popup opening.
        /// </summary>
        public void Dispose()
        {
            this.SetupEvents(false);
        }

        /// <summary>
        /// Matches by ordinal string equality on Name. SelectedItem must be non-null, which the
        /// Opened handler checks before calling Find.
        /// </summary>
        private bool ItemMatchesSelectedItem(Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem a) { return a.Name == SelectedItem.Name; }
    }
}
