using MelnoZa.Common.Saving;

namespace MelnoZa.Common
{
    /// <summary>
    /// A battery test plug-in: the host hands it the window that saves the data file, so the test can save its
    /// results on its own (the host sets <see cref="FileSavable"/> when it activates the plug-in).
    /// </summary>
    public interface IBatteryTestPlugin
    {
        IFileSavable FileSavable { get; set; }
    }

    /// <summary>
    /// A propshaft balancing plug-in: the host checks the scope model and the connected probes before it
    /// activates one.
    /// </summary>
    public interface IPropshaftBalancingPlugin
    {
    }
}
