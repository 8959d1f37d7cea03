using System;
using System.IO;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    public class TrackerTests
    {
        public TrackerTests()
        {
            Host.Ensure();
        }

        /// <summary>
        /// One cylinder per average; its events and signal hold the average and half of it, and the
        /// misfire factor is half the misfires.
        /// </summary>
        private static CylinderBalanceAnalyzeResult Result(float[] averages, int[] misfires, int cycles)
        {
            var cylinders = new Cylinder[averages.Length];
            for (int i = 0; i < cylinders.Length; i++)
            {
                var signal = new SignalF { Data = new[] { averages[i], averages[i] / 2 } };
                cylinders[i] = new Cylinder
                {
                    Average = averages[i],
                    Variation = new RangeF(averages[i] / 2, averages[i]),
                    Events = new double[] { averages[i], averages[i] / 2 },
                    Signal = signal,
                    MisfireCount = misfires[i],
                    MisfireFactor = misfires[i] / 2f,
                };
            }
            return new CylinderBalanceAnalyzeResult
            {
                Cylinder = cylinders,
                CylinderCount = cylinders.Length,
                CycleCount = cycles,
                Rpm = 812.4,
                TriggerType = TriggerTypes.CrankSignal,
            };
        }

        [Fact]
        public void SavedResultsLoadBackTheSame()
        {
            var tracker = new CylinderBalanceTracker(3);
            // Three cylinders here, matching the tracker's count.
            tracker.Analyze(Result(new[] { 1f, 0.9f, 0.4f }, new[] { 0, 0, 1 }, 2), true);
            // Cumulative counts add up the misfires: cylinder 2 has 1 + 2 = 3, while its average
            // is the last one, 0.3.
            tracker.Analyze(Result(new[] { 0.95f, 1f, 0.3f }, new[] { 0, 1, 2 }, 3), true);

            var stream = new MemoryStream();
            tracker.Write(new BinaryWriter(stream));
            stream.Position = 0;
            var loaded = CylinderBalanceTracker.Read(new BinaryReader(stream), new Version(3, 1));

            // The read must stop exactly where the write ended.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(812, loaded.GetRpm());
            Assert.Equal(tracker.GetLevel(), loaded.GetLevel());
            Assert.Equal(TriggerTypes.CrankSignal, loaded.GetTriggerType());
            CylinderSpec[] saved = tracker.GetResults();
            CylinderSpec[] read = loaded.GetResults();
            Assert.Equal(saved.Length, read.Length);
            for (int i = 0; i < saved.Length; i++)
            {
                Assert.Equal(saved[i].GetAverage(), read[i].GetAverage());
                Assert.Equal(saved[i].GetMisfireCount(), read[i].GetMisfireCount());
                Assert.Equal(saved[i].GetCumulativeCount(), read[i].GetCumulativeCount());
                Assert.Equal(saved[i].GetCylinder().Events, read[i].GetCylinder().Events);
                Assert.Equal(saved[i].GetCylinder().Signal.Data, read[i].GetCylinder().Signal.Data);
            }
            Assert.Equal(0.3f, read[2].GetAverage());
            Assert.Equal(3, read[2].GetCumulativeCount());
        }

        [Fact]
        public void ReplayStepsThroughTheCyclesInOrder()
        {
            var tracker = new CylinderBalanceTracker(2);
            tracker.Analyze(Result(new[] { 1f, 0.5f }, new[] { 0, 1 }, 1), true);
            tracker.Analyze(Result(new[] { 0.6f, 1f }, new[] { 2, 0 }, 1), true);

            // Replays one analysis per build: cylinder 1 gives 0.5, then 1; cylinder 0's count
            // reaches 0 + 2 = 2; a third build fails.
            tracker.SetCycleCount(-1);
            Assert.True(tracker.TryBuildResults());
            Assert.Equal(0.5f, tracker.GetResults()[1].GetAverage());
            Assert.True(tracker.TryBuildResults());
            Assert.Equal(1f, tracker.GetResults()[1].GetAverage());
            Assert.Equal(2, tracker.GetResults()[0].GetCumulativeCount());
            Assert.False(tracker.TryBuildResults());
        }
    }
}
