namespace Converters
{
    /// <summary>
    /// Binds a grid view model to its host window and content.
    /// </summary>
    internal sealed class ViewportGridEntry
    {
        /// <summary>
        /// The grid view model.
        /// </summary>
        public Velbebex.ViewModels.Viewports.ViewportGridViewModel ViewModel { get; }

        /// <summary>
        /// The grid view instance.
        /// </summary>
        public global::GarraRio.Wpf.Viewports.Grid.ViewportGridView View { get; }

        /// <summary>
        /// The host window instance.
        /// </summary>
        public global::GarraRio.Wpf.Viewports.Grid.ViewportGridWindow Window { get; }

        /// <summary>
        /// Stores the three references as given, with no null checks, so any property is null if
        /// the caller passes null.
        /// </summary>
        public ViewportGridEntry(Velbebex.ViewModels.Viewports.ViewportGridViewModel ViewModel, global::GarraRio.Wpf.Viewports.Grid.ViewportGridView view, global::GarraRio.Wpf.Viewports.Grid.ViewportGridWindow window)
        {
            // The parameter shares the property's name, so this. is what selects the property.
            this.ViewModel = ViewModel;
            this.View = view;
            this.Window = window;
        }
    }
}
