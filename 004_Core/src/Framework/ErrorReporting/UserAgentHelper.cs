using System;
using System.IO;
using Velbebex.Common.Preferences;

namespace Velbebex.WebServices
{
    /// <summary>
    /// Describes the program to the web services: the user-agent string and the install's unique id.
    /// <typeparamref name="T"/> is the program's own subclass, made once through its private constructor.
    /// </summary>
    public abstract class UserAgentHelper<T>
        where T : UserAgentHelper<T>
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance => instance.Value;

        public abstract string AppName();

        public abstract Version AppVersion();

        /// <summary>The number of the connected device (−1: none).</summary>
        protected abstract int LoadDeviceInt();

        /// <summary>"name/version (operating system; device)".</summary>
        public string UserAgent => string.Format("{0}/{1} ({2}; {3})", AppName(), AppVersion(), Environment.OSVersion.VersionString, LoadDeviceInt());

        /// <summary>The id of this install, made once and kept in the user's data folder.</summary>
        public string UniqueId
        {
            get
            {
                var path = Path.Combine(ApplicationPaths.LocalUserData, "UniqueId.txt");
                if (File.Exists(path) && Guid.TryParse(File.ReadAllText(path).Trim(), out var id))
                {
                    return id.ToString();
                }

                var newId = Guid.NewGuid().ToString();
                File.WriteAllText(path, newId);
                return newId;
            }
        }
    }
}
