using System;
using System.Diagnostics;
using System.IO;

using Velbebex.Common.Types.Messaging;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Services.Feedback
{
    /// <summary>Counts the time the application is used and, when the window closes, adds the session to the total.</summary>
    public interface IUsageTimeService
    {
        TimeSpan TotalUsage { get; }

        /// <summary>Adds this session to the total and, once the total first passes the feedback threshold, asks for feedback.</summary>
        void ShowMessage();
    }

    public sealed class UsageTimeService : IUsageTimeService
    {
        private static readonly TimeSpan FeedbackThreshold = TimeSpan.FromHours(10);
        private readonly Stopwatch session = Stopwatch.StartNew();
        private readonly string path;
        private readonly TimeSpan previous;

        public UsageTimeService(string path)
        {
            this.path = path;
            if (File.Exists(path) && long.TryParse(File.ReadAllText(path), out var ticks))
                previous = TimeSpan.FromTicks(ticks);
        }

        public TimeSpan TotalUsage => previous + session.Elapsed;

        public void ShowMessage()
        {
            var total = TotalUsage;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, total.Ticks.ToString());

            if (previous < FeedbackThreshold && total >= FeedbackThreshold)
                VelbebexIoC.Default.Resolve<IMessageService>(nameof(UsageTimeService))?.ShowMessage(
                    MessageType.Information,
                    VelbebexIoC.Default.Resolve<Localizer>(nameof(UsageTimeService)).GetString("UsageTime.FeedbackRequest"));
        }
    }
}
