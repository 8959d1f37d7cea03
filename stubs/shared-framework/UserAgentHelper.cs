// Stands in for Velbebex.WebServices.UserAgentHelper<T> of the shared framework, which no part holds yet
// (callers: 013 ReportBuilder through ReactiveUserAgentHelper, 001 HellCatUserAgent). It belongs in 004 with
// the rest of the shared framework; until then 013 compiles this file.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Velbebex.WebServices;

/// <summary>
/// One instance per program (<typeparamref name="T"/>) that tells web services who is calling.
/// </summary>
public abstract class UserAgentHelper<T> where T : UserAgentHelper<T>
{
    private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

    public static T Instance => instance.Value;

    public abstract string AppName();

    public abstract Version AppVersion();

    protected abstract int LoadDeviceInt();

    /// <summary>
    /// Gets the User-Agent header value: program, version, system and device.
    /// </summary>
    public string UserAgent => $"{AppName().Replace(' ', '_')}/{AppVersion()} ({Environment.OSVersion}; device {LoadDeviceInt()})";

    /// <summary>
    /// Gets an anonymous id of this computer and user (no name is sent, only its hash).
    /// </summary>
    public string UniqueId
    {
        get
        {
            using var md5 = MD5.Create();
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName))).ToString();
        }
    }
}
