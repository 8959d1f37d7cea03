/*
 * Waits for a favourites toolbar view model to arrive as the data context, then stores it and
 * hands the FavouritesToolbar the template selector resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;
using Velbebex.ViewModels.Toolbars;

namespace GarraRio.Wpf.Toolbars;

internal sealed partial class FavouritesToolbarTrayView : UserControl
{
    private const string FavouritesTemplateSelectorKey = "FavouritesToolBarItemTemplateSelector";

    private FavouritesToolbarTrayViewModel? _viewModel;

    public FavouritesToolbarTrayView()
    {
        InitializeComponent();
        DataContextChanged += OnFavouritesToolbarChanged;
    }

    private void OnFavouritesToolbarChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context, null included, is ignored and keeps the stored view model.
        if (e.NewValue is not FavouritesToolbarTrayViewModel viewModel)
        {
            return;
        }

        _viewModel = viewModel;

        // FindResource throws on its own if the key is absent, so this check handles a resource of
        // the wrong type.
        if(FindResource(FavouritesTemplateSelectorKey) is not DataTemplateSelector templateSelector)
        {
            throw new MissingFieldException(FavouritesTemplateSelectorKey);
        }
        
        FavouritesToolbar.ItemTemplateSelector = templateSelector;
    }
}
