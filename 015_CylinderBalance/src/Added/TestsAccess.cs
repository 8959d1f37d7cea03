// The tests of issue 16 work the plug-in's internal analyser, tracker and wizard.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CylinderBalance.Tests")]
