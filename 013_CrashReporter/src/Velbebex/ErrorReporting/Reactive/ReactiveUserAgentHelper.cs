/*
 * Supplies the values the UserAgentHelper base asks for: a fixed app name, the version of the
 * assembly running this code, and -1 as the device number.
 */
using System;
using System.Reflection;
using Velbebex.WebServices;

namespace Velbebex.ErrorReporting.Reactive;

/// <summary>
/// The crash reporter's user agent, sent with its reports.
/// </summary>
public sealed class ReactiveUserAgentHelper : UserAgentHelper<ReactiveUserAgentHelper>
{
    private ReactiveUserAgentHelper()
    {
    }

    public override string AppName()
    {
        return "CrashReporter";
    }

    public override Version AppVersion()
    {
        // The executing assembly is the one that contains this class.
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    protected override int LoadDeviceInt()
    {
        return -1;
    }
}
