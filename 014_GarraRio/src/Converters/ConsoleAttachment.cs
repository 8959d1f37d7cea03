/*
 * Runs the command-line conversion tool while attached to the parent process's console, then
 * detaches.
 */
namespace Converters;

sealed class ConsoleAttachment {
    const uint AttachParentProcess = uint.MaxValue;

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
    static extern bool AttachConsole(uint processId);

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
    static extern bool FreeConsole();

    public void RunAttached(string[] args, PPS.Application model){
        try {
            // The result is ignored, so parsing runs even without a parent console; the finally
            // block detaches even if parsing throws.
            AttachConsole(AttachParentProcess);
            new PPS.CommandLineFileConversionTool().Parse(args, model);
        }
        finally {
            FreeConsole();
        }
    }
}
