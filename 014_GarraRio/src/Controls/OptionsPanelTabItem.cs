using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;
/// <summary>
/// Tab item whose header shows an icon and label taken from resource keys, and which runs
/// TabChangedCommand when it becomes selected.
/// </summary>
internal sealed class OptionsPanelTabItem : TabItem
{
    /// <summary>
    /// Key of the resource to use to provide the icon for the header
    /// </summary>
    public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(
        nameof(IconResourceId), typeof(string), typeof(OptionsPanelTabItem),
        new FrameworkPropertyMetadata("Undefined")
    );

    /// <summary>
    /// Gets or sets the key of the resource to use to provide the icon for the header
    /// </summary>
    public string IconResourceId
    {
        get => (string)GetValue(IconResourceIdProperty);
        set => SetValue(IconResourceIdProperty, value);
    }

    /// <summary>
    /// Width of the icon for the header
    /// </summary>
    public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
        nameof(IconWidth), typeof(int), typeof(OptionsPanelTabItem),
        new FrameworkPropertyMetadata(31)
    );

    /// <summary>
    /// Gets or sets the width of the icon for the header
    /// </summary>
    public int IconWidth
    {
        get => (int)GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    /// <summary>
    /// Height of the icon for the header
    /// </summary>
    public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
        nameof(IconHeight), typeof(int), typeof(OptionsPanelTabItem),
        new FrameworkPropertyMetadata(25)
    );

    /// <summary>
    /// Gets or sets the height of the icon for the header
    /// </summary>
    public int IconHeight
    {
        get => (int)GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    /// <summary>
    /// Key of the resource to use to provide the label for the header
    /// </summary>
    public static readonly DependencyProperty LabelResourceIdProperty = DependencyProperty.Register(
        nameof(LabelResourceId), typeof(string), typeof(OptionsPanelTabItem),
        new FrameworkPropertyMetadata("Undefined")
    );

    /// <summary>
    /// Gets or sets the key of the resource to use to provide the label for the header
    /// </summary>
    public string LabelResourceId
    {
        get => (string)GetValue(LabelResourceIdProperty);
        set => SetValue(LabelResourceIdProperty, value);
    }

    /// <summary>
    /// Maximum width of the control to which the label for the header
    /// is bound
    /// </summary>
    public static readonly DependencyProperty LabelMaxWidthProperty = DependencyProperty.Register(
        nameof(LabelMaxWidth), typeof(double), typeof(OptionsPanelTabItem),
        new FrameworkPropertyMetadata(110d)
    );

    /// <summary>
    /// Gets or sets the maximum width of the control to which the label for the header
    /// is bound
    /// </summary>
    public double LabelMaxWidth
    {
        get => (double)GetValue(LabelMaxWidthProperty);
        set => SetValue(LabelMaxWidthProperty, value);
    }

    /// <summary>
    /// Flag indicating whether the icon is inverted (i.e. placed below the text) or not.
    /// </summary>
    public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(
        nameof(IsInverted), typeof(bool), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(false)
    );

    /// <summary>
    /// Gets or sets a flag indicating whether the icon is inverted (i.e. placed below the text) or not.
    /// </summary>
    public bool IsInverted
    {
        get => (bool)GetValue(IsInvertedProperty);
        set => SetValue(IsInvertedProperty, value);
    }

    /// <summary>
    /// The handler is kept so it can be passed to RemoveValueChanged. The descriptor holds it until
    /// then, so each replaced command must be unhooked.
    /// </summary>
    private System.EventHandler? _isSelectedChangedHandler;

    private static void OnTabChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is OptionsPanelTabItem optionsPanelTabItem)
        {
            ICommand? command = e.NewValue as ICommand;
            var descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(IsSelectedProperty, typeof(OptionsPanelTabItem));

            // The old handler is removed first, so replacing the command never leaves two handlers
            // running.
            if (optionsPanelTabItem._isSelectedChangedHandler != null)
            {
                descriptor.RemoveValueChanged(d, optionsPanelTabItem._isSelectedChangedHandler);
                optionsPanelTabItem._isSelectedChangedHandler = null;
            }

            // A null command only removes the handler, and selecting the tab then runs nothing.
            if (command != null)
            {
                // The handler fires on every IsSelected change in either direction, but only
                // becoming selected executes the command.
                optionsPanelTabItem._isSelectedChangedHandler = (_, _) =>
                    {
                        if (d is OptionsPanelTabItem tabItem && tabItem.IsSelected)
                        {
                            // The command is the one captured when the handler was made, and
                            // TabLogName is read at the time of selection.
                            command.Execute(tabItem.TabLogName);
                        }
                    };
                descriptor.AddValueChanged(d, optionsPanelTabItem._isSelectedChangedHandler);
            }
        }
    }

    /// <summary>
    /// Gets or sets the command to execute when the tab is changed.
    /// </summary>
    public static readonly DependencyProperty TabChangedCommandProperty = DependencyProperty.Register(
        nameof(TabChangedCommand), typeof(ICommand), typeof(OptionsPanelTabItem),
        new PropertyMetadata(OnTabChangedCommandChanged)
    );

    /// <summary>
    /// Gets or sets the command to execute when the tab changes.
    /// </summary>
    public ICommand TabChangedCommand
    {
        get => (ICommand)GetValue(TabChangedCommandProperty);
        set => SetValue(TabChangedCommandProperty, value);
    }

    /// <summary>
    /// Gets or sets the name to log for this tab.
    /// </summary>
    public static readonly DependencyProperty TabLogNameProperty = DependencyProperty.Register(
        nameof(TabLogName), typeof(string), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata()
    );

    /// <summary>
    /// Gets or sets the name to log for this tab.
    /// </summary>
    public string TabLogName
    {
        get => (string)GetValue(TabLogNameProperty);
        set => SetValue(TabLogNameProperty, value);
    }
}
