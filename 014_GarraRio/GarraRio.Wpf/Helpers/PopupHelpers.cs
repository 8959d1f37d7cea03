using System;
using System.Windows;
using System.Windows.Media;

using Velbebex.Services.PopupService;

using Rectangle = Velbebex.Common.Types.Drawing.Rectangle;

namespace GarraRio.Wpf.Helpers.PopupService
{
    /// <summary>A control that a popup opens from.</summary>
    internal sealed class PopupParent : IPopupParent
    {
        public PopupParent(FrameworkElement frameworkElement)
        {
            FrameworkElement = frameworkElement;
        }

        public FrameworkElement FrameworkElement { get; }

        public bool IsAvailable => FrameworkElement != null && FrameworkElement.IsVisible && PresentationSource.FromVisual(FrameworkElement) != null;

        public Rectangle ScreenBounds
        {
            get
            {
                var bounds = global::Converters.ElementScreenBounds.GetElementScreenRect(FrameworkElement);
                return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        public double Width => FrameworkElement?.ActualWidth ?? 0;
    }
}

namespace Converters
{
    /// <summary>The labels under which the popup window resolves its services.</summary>
    internal static class GarraRioIoCRegistrations
    {
        public static class View
        {
            public const string MainView = "MainView";
        }

        public static class Service
        {
            public const string Synchronizer = "Synchronizer";
            public const string MessageService = "MessageService";
        }
    }

    /// <summary>
    ///     Converts between a window's logical units (device-independent pixels) and the screen's device
    ///     pixels, in which the popup service places its popups.
    /// </summary>
    internal static class WindowGeometry
    {
        public static Matrix GetTransformToDevice(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        public static Matrix ComputeMatrix(Window window) => GetTransformToDevice(window);

        /// <summary>The size <paramref name="width" /> x <paramref name="height" /> of the visual's units in device pixels.</summary>
        public static void WithCoordSpaceScope(Visual visual, double width, double height, out int deviceWidth, out int deviceHeight)
        {
            var matrix = GetTransformToDevice(visual);
            deviceWidth = (int)Math.Round(width * matrix.M11);
            deviceHeight = (int)Math.Round(height * matrix.M22);
        }

        /// <summary>The window's bounds on screen in device pixels.</summary>
        public static Rectangle ComputeWindowRectangle(Window window)
        {
            var matrix = ComputeMatrix(window);
            var width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
            var height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
            var left = double.IsNaN(window.Left) ? 0 : window.Left;
            var top = double.IsNaN(window.Top) ? 0 : window.Top;
            return new Rectangle((int)Math.Round(left * matrix.M11), (int)Math.Round(top * matrix.M22),
                (int)Math.Round(width * matrix.M11), (int)Math.Round(height * matrix.M22));
        }

        public static Rectangle GetBounds(Window window) => ComputeWindowRectangle(window);

        /// <summary>Moves the window to <paramref name="left" />, <paramref name="top" /> (logical units); the size is the content's.</summary>
        public static void SetBounds(Window window, double left, double top, double width, double height)
        {
            window.Left = left;
            window.Top = top;
        }
    }
}
