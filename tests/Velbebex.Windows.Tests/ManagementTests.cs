using Velbebex.Windows.Management;
using Xunit;

namespace Velbebex.Windows.Tests;

public class ManagementTests
{
    // WMI exists on Windows only: elsewhere GetAll reports the failure through the Tracer and returns an empty list.
    [Fact]
    public void GetAllReturnsAnEmptyListWithoutWmi()
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            return;

        Assert.Empty(Computers.GetAll());
        Assert.Empty(Processors.GetAll());
    }
}
