/*
 * Lets the user drill into a flat list of items linked by parent Guid, where Guid.Empty marks a
 * root. Setting ItemsSource lists the roots in DisplayedItems. A click on a displayed control sets
 * SelectedItem, which recomputes SelectedItemHasChildren, refills DisplayedItems, rebuilds the
 * breadcrumb text and then raises SelectedItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Collections.Generic;

namespace Velbebex.Windows.Controls;

public partial class BreadcrumbGuidSelector : UserControl
{
  /// <summary>
  /// The default prompt is the literal text "Prompt".
  /// </summary>
  public static readonly DependencyProperty PromptProperty = DependencyProperty.Register(nameof(Prompt), typeof(string), typeof(BreadcrumbGuidSelector), new PropertyMetadata(nameof(Prompt)));
  public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<IdItem>), typeof(BreadcrumbGuidSelector), new PropertyMetadata(null, _ItemsSourceChanged));
  public static readonly DependencyProperty SelectedItemHasChildrenProperty = DependencyProperty.Register(nameof(SelectedItemHasChildren), typeof(bool), typeof(BreadcrumbGuidSelector), new PropertyMetadata(false));

  private IdItem? _selectedItem;

  private readonly ObservableCollection<IdItem> _displayedItems = new();
  /// <summary>
  /// Wraps _displayedItems, so bound views see every Clear and AddRange made on it.
  /// </summary>
  private readonly ReadOnlyObservableCollection<IdItem> _readonlyDisplayedItems;

  public BreadcrumbGuidSelector()
  {
    _readonlyDisplayedItems = new(_displayedItems);

    InitializeComponent();
  }

  public event EventHandler? SelectedItemChanged;

  public string Prompt { get => (string)GetValue(PromptProperty); set => SetValue(PromptProperty, value); }

  public IEnumerable<IdItem> ItemsSource { get => (IEnumerable<IdItem>)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

  public bool SelectedItemHasChildren
  {
    get => (bool)GetValue(SelectedItemHasChildrenProperty);
    private set => SetValue(SelectedItemHasChildrenProperty, value);
  }

  public IdItem? SelectedItem
  {
    get => _selectedItem;
    set
    {
      _selectedItem = value;
      var items = ItemsSource ?? Enumerable.Empty<IdItem>();
      // Scans the whole source once; a null selection never has children.
      SelectedItemHasChildren = value is not null && items.Any(_ => _.Parent == value.Id);

      // The breadcrumb moves down to the children of the selected item; a leaf stays among its siblings.
      var parentId = value is null ? Guid.Empty : SelectedItemHasChildren ? value.Id : value.Parent;
      // A null selection uses Guid.Empty and so lists the roots, the same list _ItemsSourceChanged
      // shows.
      _displayedItems.Clear();
      _displayedItems.AddRange(items.Where(_ => _.Parent == parentId));

      var path = new List<string>();
      // Walks up the parent links and inserts at the front, so the path reads root first, e.g.
      // "Root > Child > Leaf"; it stops at an item whose Parent matches no Id, such as a root.
      for (var item = value; item is not null; item = items.FirstOrDefault(_ => _.Id == item.Parent))
        path.Insert(0, item.Name);
      Breadcrumb.Text = string.Join(" > ", path);

      // Raised only after the list and the breadcrumb are updated.
      SelectedItemChanged?.Invoke(this, EventArgs.Empty);
    }
  }

  public ReadOnlyObservableCollection<IdItem> DisplayedItems => _readonlyDisplayedItems;

  private static void _ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    if (d is BreadcrumbGuidSelector selector)
    {
      // Only the displayed list resets to the roots; SelectedItem, SelectedItemHasChildren and the
      // breadcrumb text keep their values.
      selector._displayedItems.Clear();

      if (selector.ItemsSource is not null)
      {
        selector._displayedItems.AddRange(selector.ItemsSource.Where(_ => _.Parent == Guid.Empty));
      }
    }
  }

  private void _DisplayedItem_Click(object sender, RoutedEventArgs e)
  {
    if (sender is Control control)
    {
      // Clicks on controls whose Tag is not an IdItem are ignored.
      if (control.Tag is IdItem item)
      {
        SelectedItem = item;
      }
    }
  }
  /// <summary>
  /// Records compare by value, so a Parent of Guid.Empty marks a root.
  /// </summary>
  public record IdItem(Guid Id, string Name, Guid Parent);
}
