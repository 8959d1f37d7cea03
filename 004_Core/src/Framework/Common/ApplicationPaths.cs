using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Velbebex.Common.Preferences
{
    /// <summary>
    /// The folders the application reads and writes.
    /// </summary>
    public static class ApplicationPaths
    {
        /// <summary>The folder of the running program.</summary>
        public static string ExecutableDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The user's documents folder.</summary>
        public static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>The user's data folder of this program (created when it does not exist).</summary>
        public static string LocalUserData
        {
            get
            {
                var productName = (Assembly.GetEntryAssembly() ?? typeof(ApplicationPaths).Assembly).GetName().Name;
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velbebex", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The identity of this (OEM) build: the <see cref="GuidAttribute"/> of the program, else an empty GUID.</summary>
        public static string OemGuid
        {
            get
            {
                var attribute = Assembly.GetEntryAssembly()?.GetCustomAttribute<GuidAttribute>();
                return attribute?.Value ?? Guid.Empty.ToString();
            }
        }

        /// <summary>The folder for temporary files.</summary>
        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>Returns true when <paramref name="directory"/> exists or could be created.</summary>
        public static bool VerifyPath(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>Creates (or replaces) a file in the user's data folder, or in a sub-folder of it.</summary>
        public static FileStream CreateLocalUserFile(string fileName, string subDirectory)
        {
            var directory = string.IsNullOrEmpty(subDirectory) ? LocalUserData : Path.Combine(LocalUserData, subDirectory);
            Directory.CreateDirectory(directory);
            return new FileStream(Path.Combine(directory, fileName), FileMode.Create, FileAccess.Write, FileShare.Read);
        }
    }
}
