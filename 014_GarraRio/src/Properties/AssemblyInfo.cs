// GarraRio's identity: read by the about box (version, copyright), the splash screen, the print footer and
// ServiceTypes.VersionNumber. The version is the one the source's folders name (GarraRio_v7.2.30, v7.2.30.10591).
using System.Reflection;

[assembly: AssemblyTitle("GarraRio 7 T&M")]
[assembly: AssemblyProduct("GarraRio 7 T&M")]
[assembly: AssemblyCompany("Velbebex Technology")]
[assembly: AssemblyCopyright("Copyright (c) Velbebex Technology")]
[assembly: AssemblyVersion("7.2.30.10591")]
[assembly: AssemblyFileVersion("7.2.30.10591")]
