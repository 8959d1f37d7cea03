using System.Runtime.CompilerServices;

// The tests start a capture behind the licence check, with the plug-in's own capture controller
[assembly: InternalsVisibleTo("BatteryTest.Tests")]
