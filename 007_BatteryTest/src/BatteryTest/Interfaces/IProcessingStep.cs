/*
 * Contract for a step that runs against a battery test analyser.
 */
namespace BatteryTest.Interfaces
{
    using BatteryTest.Analyser;

    public interface IProcessingStep
    {
        void Run(BatteryTestAnalyser analyzer);
    }
}
