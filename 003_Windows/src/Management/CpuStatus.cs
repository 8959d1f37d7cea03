namespace Velbebex.Windows.Management;

/// <summary>
///   The current status of a processor, as the CpuStatus property of Win32_Processor reports it.
/// </summary>
public enum CpuStatus : ushort
{
   Unknown = 0,
   Enabled = 1,
   DisabledByUserViaBiosSetup = 2,
   DisabledByBiosPostError = 3,
   Idle = 4,
   Reserved5 = 5,
   Reserved6 = 6,
   Other = 7
}
