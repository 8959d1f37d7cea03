using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// Reports an exception together with the files that help to understand it.
    /// </summary>
    public interface IExceptionReporter
    {
        /// <summary>The exception to report.</summary>
        Exception Exception { get; set; }

        /// <summary>The files (or folders) to put into the report: path → name in the report (null: the file's own name).</summary>
        IDictionary<string, string> Files { get; }

        void Run();
    }

    /// <summary>
    /// Builds the report: a zip (<see cref="OutputFile"/>) holding <c>Readme.txt</c> (what was written to
    /// <see cref="ReadmeFile"/>, then the exception) and each of the <see cref="Files"/> that exists.
    /// </summary>
    public abstract class BaseExceptionReporter : IExceptionReporter
    {
        public Exception Exception { get; set; }

        public IDictionary<string, string> Files { get; } = new Dictionary<string, string>();

        /// <summary>The text that heads the report's Readme.txt.</summary>
        public StringWriter ReadmeFile { get; private set; } = new StringWriter();

        /// <summary>The report built by the last <see cref="Run"/>.</summary>
        public MemoryStream OutputFile { get; private set; } = new MemoryStream();

        public virtual void Run()
        {
            var output = new MemoryStream();
            using (var zip = new ZipOutputStream(output) { IsStreamOwner = false })
            {
                var readme = new StringBuilder(ReadmeFile.ToString());
                readme.AppendLine("Time: " + DateTime.Now.ToString("u"));
                readme.AppendLine("Operating system: " + Environment.OSVersion);
                readme.AppendLine(Exception?.ToString() ?? "No exception.");
                AddEntry(zip, "Readme.txt", Encoding.UTF8.GetBytes(readme.ToString()));

                foreach (var file in Files)
                {
                    if (File.Exists(file.Key))
                    {
                        AddEntry(zip, file.Value ?? Path.GetFileName(file.Key), ReadShared(file.Key));
                    }
                    else if (Directory.Exists(file.Key))
                    {
                        var folder = file.Value ?? Path.GetFileName(file.Key.TrimEnd(Path.DirectorySeparatorChar, '/'));
                        foreach (var path in Directory.GetFiles(file.Key, "*", SearchOption.AllDirectories))
                        {
                            AddEntry(zip, folder + "/" + path.Substring(file.Key.Length).TrimStart(Path.DirectorySeparatorChar, '/').Replace('\\', '/'), ReadShared(path));
                        }
                    }
                }
            }

            output.Seek(0, SeekOrigin.Begin);
            OutputFile = output;
        }

        private static byte[] ReadShared(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private static void AddEntry(ZipOutputStream zip, string name, byte[] content)
        {
            zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now, Size = content.Length });
            zip.Write(content, 0, content.Length);
            zip.CloseEntry();
        }
    }
}
