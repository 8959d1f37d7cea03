using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;

namespace Velbebex.Common.Types.Events
{
    /// <summary>Hands events from the publisher of each to its subscribers, by event type.</summary>
    public interface IEventPublisher
    {
        IObservable<TEvent> GetEvent<TEvent>();

        void Publish<TEvent>(TEvent sampleEvent);
    }
}

namespace Velbebex.Services.EventPublishers
{
    using Velbebex.Common.Types.Events;

    public sealed class EventPublisher : IEventPublisher
    {
        private readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        public IObservable<TEvent> GetEvent<TEvent>()
        {
            return Subject<TEvent>().AsObservable();
        }

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            Subject<TEvent>().OnNext(sampleEvent);
        }

        private ISubject<TEvent> Subject<TEvent>()
        {
            lock (subjects)
            {
                if (!subjects.TryGetValue(typeof(TEvent), out var subject))
                    subjects[typeof(TEvent)] = subject = System.Reactive.Subjects.Subject.Synchronize(new Subject<TEvent>());
                return (ISubject<TEvent>)subject;
            }
        }
    }

    /// <summary>A lightbox (modal overlay on the main window) is opening.</summary>
    public sealed class LightboxOpeningEvent
    {
    }

    /// <summary>The lightbox has closed.</summary>
    public sealed class LightboxClosingEvent
    {
    }
}

namespace Velbebex.Services.Themes
{
    public enum ThemeSetting
    {
        Light,
        Dark
    }

    /// <summary>The light or dark theme that the operating system is set to.</summary>
    public interface INativeThemeResolver
    {
        IObservable<ThemeSetting> ConfiguredTheme { get; }
    }
}

namespace Velbebex.Services.Layouts
{
    /// <summary>Where the options and tools panels stand beside the viewports.</summary>
    public enum PanelPosition
    {
        Left,
        Right,
        TopBottom
    }

    /// <summary>Whether the options panel pushes the viewports aside or opens over the graph.</summary>
    public enum PanelBehaviour
    {
        Docked,
        OverGraph,
        Over = OverGraph
    }
}

namespace Velbebex.Interfaces.WindowServices
{
    /// <summary>Sets the system timer to its finest resolution while the application runs.</summary>
    public interface ISetHighPerformanceTimer
    {
        void SetResolution();

        void ResetMinResolution();
    }

    public sealed class SetHighPerformanceTimer : ISetHighPerformanceTimer
    {
        private const uint ResolutionMilliseconds = 1;
        private bool isSet;

        public void SetResolution()
        {
            if (!isSet && OperatingSystem.IsWindows())
                isSet = timeBeginPeriod(ResolutionMilliseconds) == 0;
        }

        public void ResetMinResolution()
        {
            if (isSet)
                isSet = timeEndPeriod(ResolutionMilliseconds) != 0;
        }

        [DllImport("winmm.dll")]
        private static extern uint timeBeginPeriod(uint period);

        [DllImport("winmm.dll")]
        private static extern uint timeEndPeriod(uint period);
    }
}

namespace Velbebex.Services.Helpers
{
    using System.Reflection;

    /// <summary>What the splash screen shows besides the image.</summary>
    public static class SplashScreenHelper
    {
        public static bool ShowVersion => true;

        public static string VersionNumber => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
    }
}
