/*
 * Code-behind for several settings views; most only load their markup. The language view keeps its
 * list box and a SettingsLanguageViewModel in step: when the data context changes, it fills the
 * list from the model, and a click writes the chosen language back. It also passes mouse-wheel
 * scrolling up to its parent. The measurement-system view sets its default option's label from a
 * Localizer resolved through the IoC container.
 */
using Velbebex.Measurements.Resources;
using System;
using System.Windows;
using System.Windows.Media;
using Velbebex.MVVM;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Settings;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Settings;

internal sealed partial class PanelLayoutView
{
    public PanelLayoutView()
    {
        InitializeComponent();
    }
}

internal sealed partial class SettingsDeviceTabView
{
    public SettingsDeviceTabView()
    {
        InitializeComponent();
    }
}

internal sealed partial class SettingsLanguagesView
{
    public SettingsLanguagesView()
    {
        InitializeComponent();
        // The list is filled only once a SettingsLanguageViewModel arrives as DataContext.
        DataContextChanged += OnDataContextChanged;
    }

    private void OnItemClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not System.Windows.UIElement element)
            return;

        // Walks up from the clicked element to its ListBoxItem; clicks outside any item yield null
        // and are ignored.
        var listViewItem = System.Windows.Controls.ItemsControl.ContainerFromElement(LanguageListBox, element) as System.Windows.Controls.ListBoxItem;
        if (listViewItem?.Content is not string language)
            return;

        // Selecting the clicked item also sets the view model's CurrentLanguage, so both hold the
        // same language.
        if (!listViewItem.IsSelected)
        {
            LanguageListBox.SelectedItem = listViewItem.Content;
            _viewModel.CurrentLanguage = (string)listViewItem.Content;
        }
        listViewItem.Focus();
    }

    private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        if (e.Handled)
            return;

        // Marking the event handled keeps inner controls from consuming the wheel; a copy raised
        // on the parent lets the outer container scroll instead.
        e.Handled = true;
        var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
            Source      = sender,
        };

        if (System.Windows.Media.VisualTreeHelper.GetParent(this) is not System.Windows.UIElement parentElement)
            return;

        parentElement.RaiseEvent(eventArg);
    }
}

internal sealed partial class SettingsLanguagesView
{
    private Velbebex.ViewModels.Settings.SettingsLanguageViewModel? _viewModel;

    private void OnDataContextChanged(object _, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        _viewModel = e.NewValue as Velbebex.ViewModels.Settings.SettingsLanguageViewModel;
        if (_viewModel is null)
            return;

        LanguageListBox.ItemsSource  = _viewModel.LanguageList;
        // IndexOf gives -1 if CurrentLanguage is missing from the list, which leaves no item
        // selected.
        LanguageListBox.SelectedIndex = _viewModel.LanguageList.IndexOf(_viewModel.CurrentLanguage);
        LanguageListBox.SelectedItem  = _viewModel.CurrentLanguage;
    }
}

internal sealed partial class SettingsLineThicknessView
{
    public SettingsLineThicknessView()
    {
        InitializeComponent();
    }
}

internal sealed partial class SettingsMcpServerView
{
    public SettingsMcpServerView()
    {
        InitializeComponent();
    }
}

internal sealed partial class SettingsMeasurementSystemView
{
    /// <summary>
    /// Static, so the Localizer is resolved once and shared by every instance.
    /// </summary>
    private static readonly Localizer rm = VelbebexIoC.Default.Resolve<Localizer>(Lookups.StringTable.GetString(28483));

    public SettingsMeasurementSystemView()
    {
        InitializeComponent();
        MeasurementSystemDefault.Content = rm.GetString(nameof(MeasurementResources.Automatic));
    }
}

internal sealed partial class SettingsPreferencesView
{
    public SettingsPreferencesView()
    {
        InitializeComponent();
    }
}
