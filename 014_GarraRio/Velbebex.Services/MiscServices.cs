using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Data;

using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Viewports
{
    /// <summary>Shows the main window full screen (no frame, over the task bar) and back.</summary>
    public interface IFullscreenModeService
    {
        bool IsFullscreen { get; }

        IObservable<bool> WhenFullscreenChanged { get; }

        void EnterFullscreen();

        void ExitFullscreen();
    }

    public sealed class FullscreenModeService : IFullscreenModeService
    {
        private readonly BehaviorSubject<bool> fullscreen = new BehaviorSubject<bool>(false);
        private WindowState previousState;
        private WindowStyle previousStyle;

        public bool IsFullscreen => fullscreen.Value;

        public IObservable<bool> WhenFullscreenChanged => fullscreen.AsObservable();

        private static Window MainWindow =>
            Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>(nameof(FullscreenModeService))?.MainView as Window;

        public void EnterFullscreen()
        {
            var window = MainWindow;
            if (window == null || IsFullscreen)
                return;

            previousState = window.WindowState;
            previousStyle = window.WindowStyle;
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Normal;
            window.WindowState = WindowState.Maximized;
            fullscreen.OnNext(true);
        }

        public void ExitFullscreen()
        {
            var window = MainWindow;
            if (window == null || !IsFullscreen)
                return;

            window.WindowStyle = previousStyle;
            window.WindowState = previousState;
            fullscreen.OnNext(false);
        }
    }
}

namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>An entry of an auto-complete list.</summary>
    public class AutoCompleteListBoxListItem
    {
        public AutoCompleteListBoxListItem(string name, object value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    ///     Orders the entries of an auto-complete list for the text typed (<see cref="Filter" />): entries that
    ///     start with it first, then those that contain it, then the rest; by name within each when
    ///     <see cref="SortingEnabled" />, else in their own order.
    /// </summary>
    public sealed class AutoCompleteListBoxComparer : IComparer
    {
        public string Filter { get; set; } = string.Empty;

        public bool SortingEnabled { get; set; } = true;

        public int Compare(object x, object y)
        {
            var a = Name(x);
            var b = Name(y);
            var rank = Rank(a).CompareTo(Rank(b));
            if (rank != 0 || !SortingEnabled)
                return rank;
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        private int Rank(string name)
        {
            if (string.IsNullOrEmpty(Filter))
                return 0;
            if (name.StartsWith(Filter, StringComparison.CurrentCultureIgnoreCase))
                return 0;
            return name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0 ? 1 : 2;
        }

        private static string Name(object item) => (item as AutoCompleteListBoxListItem)?.Name ?? item?.ToString() ?? string.Empty;
    }
}

namespace Velbebex.MVVM.WPF.Converters
{
    /// <summary>A multi-value converter that hands the result of <see cref="Converter1" /> to <see cref="Converter2" />.</summary>
    public class CombiningConverter : IMultiValueConverter
    {
        public IMultiValueConverter Converter1 { get; set; }

        public IValueConverter Converter2 { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var first = Converter1?.Convert(values, targetType, parameter, culture);
            return Converter2 == null ? first : Converter2.Convert(first, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

namespace Velbebex.MVVM.Resources.Localizers.Source_Localizers.GarraRio
{
    /// <summary>The resource keys of the GarraRio.Wpf texts, by where they are used.</summary>
    public static class Wpf
    {
        public static class OptionsPanel
        {
            public const string Localizer = "OptionsPanel";

            public static class TB
            {
                public const string SignalGenerator = "OptionsPanel.TB.SignalGenerator";

                public const string Settings = "OptionsPanel.TB.Settings";
            }
        }
    }
}

namespace Velbebex.Wpf.Definitions
{
    /// <summary>The resource ids of the 24-pixel icons.</summary>
    public static class Icons24
    {
        public const string Deletelozenge24 = "Icon24.DeleteLozenge";
    }
}

namespace Velbebex.Services.Dialogs
{
    using System.Diagnostics;

    using Velbebex.Common.Types.Tracer;

    /// <summary>Shows a message in a plain message box and returns the answer.</summary>
    public interface IMessageBoxService
    {
        MessageBoxResult Show(string text, string caption, MessageBoxButton buttons);
    }

    /// <summary>
    ///     The message box service of the application: the application's messages go through its own dialogs
    ///     (<see cref="IDialogService" />), so a plain message box is not shown; its text is logged and it is
    ///     answered with its default (OK, or Yes).
    /// </summary>
    public sealed class DummyMessageBoxService : IMessageBoxService
    {
        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"Message box \"{caption}\": {text}");
            return buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
        }
    }
}

namespace Velbebex.Interop.Windows
{
    using Velbebex.Interfaces.WindowServices;
    using Velbebex.MVVM.IoC;

    /// <summary>Registers the services that call into Windows itself.</summary>
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            VelbebexIoC.Default.Register<ISetHighPerformanceTimer, SetHighPerformanceTimer>();
        }
    }
}
