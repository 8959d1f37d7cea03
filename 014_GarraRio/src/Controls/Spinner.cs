namespace GarraRio.Wpf.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// A plain control used as a spinner.
    /// </summary>
    internal sealed class Spinner : Control
    {
    }
}
