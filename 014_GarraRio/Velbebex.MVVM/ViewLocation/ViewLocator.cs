using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>Finds the view registered for a view-model type and creates it.</summary>
    public interface IViewLocator
    {
        /// <summary>The application's main window, set once it is shown.</summary>
        object MainView { get; set; }

        void Register<TViewModel, TView>();

        object CreateView(Type viewModelType, object viewModel = null);
    }

    public sealed class ViewLocator : IViewLocator
    {
        private readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

        public object MainView { get; set; }

        /// <summary>
        ///     Registers the view of a view-model type. A view that is no window also becomes the implicit data
        ///     template of the view-model in the application's resources, so that a content control showing
        ///     the view-model shows this view.
        /// </summary>
        public void Register<TViewModel, TView>()
        {
            lock (views)
                views[typeof(TViewModel)] = typeof(TView);

            if (Application.Current != null && typeof(FrameworkElement).IsAssignableFrom(typeof(TView)) && !typeof(Window).IsAssignableFrom(typeof(TView))
                && typeof(TView).GetConstructor(Type.EmptyTypes) != null)
                Application.Current.Resources[new DataTemplateKey(typeof(TViewModel))] =
                    new DataTemplate(typeof(TViewModel)) { VisualTree = new FrameworkElementFactory(typeof(TView)) };
        }

        /// <summary>
        ///     Creates the view of <paramref name="viewModelType" /> (or of its nearest registered base type):
        ///     through a constructor that takes the view-model when there is one, else through the
        ///     parameterless constructor with the view-model as its data context.
        /// </summary>
        public object CreateView(Type viewModelType, object viewModel = null)
        {
            Type viewType = null;
            lock (views)
                for (var type = viewModelType; type != null && viewType == null; type = type.BaseType)
                    views.TryGetValue(type, out viewType);

            if (viewType == null)
                return null;

            if (viewModel != null)
            {
                var constructor = viewType.GetConstructors()
                    .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(viewModel));
                if (constructor != null)
                    return constructor.Invoke(new[] { viewModel });
            }

            var view = Activator.CreateInstance(viewType, true);
            if (viewModel != null && view is FrameworkElement element)
                element.DataContext = viewModel;
            return view;
        }
    }
}
