// The host program's identity: read by the about box (product, title, copyright), the status bar and the
// version block of the data files it saves (file version).
using System.Reflection;

[assembly: AssemblyTitle("HellCat")]
[assembly: AssemblyDescription("Vehicle diagnostics")]
[assembly: AssemblyProduct("HellCat")]
[assembly: AssemblyCompany("Velbebex")]
[assembly: AssemblyCopyright("Copyright (c) Velbebex")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.12.1.3934")]   // the first version whose files hold the pulley speeds the NVH plug-in writes
