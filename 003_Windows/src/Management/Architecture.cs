namespace Velbebex.Windows.Management;

/// <summary>
///   The processor architecture, as the Architecture property of Win32_Processor reports it.
/// </summary>
public enum Architecture : ushort
{
   X86 = 0,
   Mips = 1,
   Alpha = 2,
   PowerPC = 3,
   Arm = 5,
   IA64 = 6,
   X64 = 9,
   Arm64 = 12
}
