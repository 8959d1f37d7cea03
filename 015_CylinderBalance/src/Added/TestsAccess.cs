// The tests of CylinderBalance.Tests work the plug-in's internal analyser, tracker and wizard.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CylinderBalance.Tests")]
