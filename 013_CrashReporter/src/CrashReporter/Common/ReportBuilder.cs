/*
 * Turns a crash or hang report zip into either readable text or an upload, removing the current
 * user's profile folder name from text entries along the way. BuildReport reads each .xml and .txt
 * entry into one text listing. HandleReport and HandleHangReport either send the zip or delete it.
 * Sending goes through RemoveConfidentialFile, which writes a scrubbed copy with a _tmp suffix
 * beside the original; that copy is uploaded and then deleted in a finally block. Crash reports
 * are posted as raw bytes with WebClient, while hang reports first fetch an upload URL from an API
 * and then post multipart form data.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.ErrorReporting.Reactive;
using Velbebex.WebServices;

namespace CrashReporter.Common
{
    public class ReportBuilder
    {
        public static string BuildReport(
            string reportZip,
            CrashReporterResourceManager resMgr,
            out string errorMsg)
        {
            // errorMsg starts empty so callers can test it. On any exception the exception text
            // goes into both the returned report and errorMsg, and entries appended before the
            // failure are kept.
            errorMsg = string.Empty;
            var builder = new StringBuilder();

            try
            {
                // FileShare.ReadWrite lets the zip be read while another handle still has it open
                // for writing.
                using (var fs = new FileStream(reportZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var zipFile = new ZipFile(fs))
                    {
                        var content = string.Empty;
                        foreach (ZipEntry item in zipFile)
                        {
                            using (var str = zipFile.GetInputStream(item))
                            {
                                // Every branch resets content for each entry. The extension test
                                // is case-sensitive, so an entry named "log.XML" falls to the
                                // binary branch.
                                if (Path.GetExtension(item.Name) == ".xml")
                                {
                                    // Loading and re-serializing the XML re-indents it before
                                    // scrubbing.
                                    content = XDocument.Load(str).ToString();
                                }
                                else if (Path.GetExtension(item.Name) == ".txt")
                                {
                                    using (var streamReader = new StreamReader(str, Encoding.Default))
                                    {
                                        content = streamReader.ReadToEnd();
                                    }
                                }
                                else
                                {
                                    content = "";
                                }
                            }

                            builder.AppendLine($"CrashReporter.Common zip extracted Name: {item.Name}");
                            builder.AppendLine($"-----------------------------------------");

                            // Only emptiness is tested, so an empty .txt entry is also listed as a
                            // binary file.
                            if (string.IsNullOrEmpty(content))
                            {
                                builder.AppendLine("[Binary file - not included in report]");
                            }
                            else
                            {
                                builder.AppendLine(RemoveConfidentialInformation(content));
                            }

                            builder.AppendLine();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                builder.AppendLine(ex.ToString());
                errorMsg = ex.ToString();
            }

            return builder.ToString();
        }

        public static void HandleReport(
            string reportFile,
            string url,
            string uploadPath,
            bool send)
        {
            try
            {
                // When the report is sent, the original crash zip is kept and only the scrubbed
                // temporary copy is removed. Any failure, including a failed upload from
                // SendReport, is swallowed here.
                if (send)
                {
                    SendReport(reportFile, url, uploadPath);
                    return;
                }

                if (File.Exists(reportFile))
                {
                    File.Delete(reportFile);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void HandleHangReport(
            string reportFile,
            string apiUrl,
            bool send)
        {
            try
            {
                // Unlike HandleReport, the hang zip is deleted once SendHangReport returns,
                // including after its early returns when the upload URL request fails.
                if (send)
                {
                    SendHangReport(reportFile, apiUrl);
                }

                if (File.Exists(reportFile))
                {
                    File.Delete(reportFile);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void SendHangReport(string hangZipPath, string apiUrl)
        {
            var uniqueId = Velbebex.WebServices.UserAgentHelper<Velbebex.ErrorReporting.Reactive.ReactiveUserAgentHelper>.Instance.UniqueId;
            var uploadEndpoint = new Uri(apiUrl.TrimEnd('/') + "/api/hangs/upload-url?device_id=" + Uri.EscapeDataString(uniqueId));

            using var http = new HttpClient();

            // Step 1: Get the upload URL from the API
            string presignedUrl;
            try
            {
                using (var urlResponse = http.GetAsync(uploadEndpoint).GetAwaiter().GetResult())
                {
                    if (!urlResponse.IsSuccessStatusCode)
                    {
                        return;
                    }

                    presignedUrl = urlResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult().Trim('"');
                }
            }
            catch (Exception)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(presignedUrl))
            {
                return;
            }

            // Step 2: Build the sanitized report and upload it
            var processedZip = string.Empty;
            try
            {
                processedZip = RemoveConfidentialFile(hangZipPath);

                // The payload carries the device id together with the upload URL returned by step
                // 1.
                var reportJson = string.Concat("{\"device_id\":\"", uniqueId, "\",\"message_url\":\"", presignedUrl, "\"}");

                using var formData = new MultipartFormDataContent();
                formData.Add(new StreamContent(File.OpenRead(processedZip)), "attachments[0]file", Path.GetFileName(processedZip));
                formData.Add(new StringContent(reportJson), "jsonPayload");

                // Upload the hang report
                var postResult = http.PostAsync(apiUrl, formData).GetAwaiter().GetResult();
                postResult.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                // If RemoveConfidentialFile threw before returning, processedZip is still empty
                // and File.Exists reports false, so nothing is deleted.
                if (File.Exists(processedZip))
                {
                    File.Delete(processedZip);
                }
            }
        }

        private static string RemoveConfidentialInformation(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return content;
            }

            // This holds the full profile path; Path.GetFileName keeps its last segment, e.g.
            // C:\Users\someone gives someone.
            var userName = Environment
                .GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrWhiteSpace(userName))
            {
                return content;
            }

            var tempPath = Path.GetFileName(userName);
            var currentIndex = 0;
            var tempUsername = content;
            var length = tempPath.Length;
            while (currentIndex < tempUsername.Length && (currentIndex = tempUsername.IndexOf(
                       tempPath,
                       currentIndex,
                       StringComparison.InvariantCulture
                   )) != -1)
            {
                var oldPath = string.Empty;
                var newPath = string.Empty;
                if (currentIndex > 0)
                {
                    if (!char.IsLetter(tempUsername[currentIndex - 1]) &&
                        currentIndex + length < tempUsername.Length)
                    {
                        if (!char.IsLetter(tempUsername[currentIndex + length]))
                        {
                            oldPath = string.Concat(
                                oldPath,
                                tempUsername[currentIndex - 1],
                                tempPath,
                                tempUsername[currentIndex + length]);
                            newPath = string.Concat(
                                newPath,
                                tempUsername[currentIndex - 1],
                                "user",
                                tempUsername[currentIndex + length]);
                        }
                    }
                }

                // Moving past the matched name stops the next search from finding the same
                // occurrence.
                currentIndex = currentIndex + length;
                if (!string.IsNullOrWhiteSpace(oldPath))
                {
                    // Replace swaps every copy of this framed text in the whole string, not only
                    // the one just found.
                    tempUsername = tempUsername.Replace(
                        oldPath,
                        newPath);
                }
            }

            return tempUsername;
        }

        private static string RemoveConfidentialFile(string reportZip)
        {
            var directoryName = Path.GetDirectoryName(reportZip);
            if (directoryName == null)
            {
                directoryName = string.Empty;
            }

            // Example: C:\dumps\crash.zip gives C:\dumps\crash_tmp.zip. An existing file with that
            // name is overwritten by File.Create.
            var processedZip = Path.Combine(
                directoryName,
                Path.GetFileNameWithoutExtension(reportZip) + "_tmp" + Path.GetExtension(reportZip));

            using (var fs = new FileStream(reportZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var zipFile = new ZipFile(fs))
                {
                    using (var zipOutput = new ZipOutputStream(File.Create(processedZip)))
                    {
                        foreach (ZipEntry item in zipFile)
                        {
                            // Directory entries are dropped, so the copy holds only files.
                            if (!item.IsFile)
                            {
                                continue;
                            }

                            byte[] data;
                            using (var str = zipFile.GetInputStream(item))
                            {
                                var extension = Path.GetExtension(item.Name);
                                if (extension == ".txt" || extension == ".xml")
                                {
                                    // Byte order marks are checked. Re-encoding with
                                    // CurrentEncoding keeps the scrubbed text in the encoding that
                                    // was detected or defaulted.
                                    using (var streamReader = new StreamReader(str, Encoding.Default, true))
                                    {
                                        var content = streamReader.ReadToEnd();
                                        data = streamReader.CurrentEncoding.GetBytes(RemoveConfidentialInformation(content));
                                    }
                                }
                                else
                                {
                                    using (var memoryStream = new MemoryStream())
                                    {
                                        str.CopyTo(memoryStream);
                                        data = memoryStream.ToArray();
                                    }
                                }
                            }

                            // Name and timestamp are copied from the source entry. Size is set
                            // from the new data because scrubbing can change its length.
                            zipOutput.PutNextEntry(new ZipEntry(item.Name)
                            {
                                DateTime = item.DateTime,
                                Size = data.Length
                            });
                            zipOutput.Write(data, 0, data.Length);
                            zipOutput.CloseEntry();
                        }
                    }
                }
            }

            return processedZip;
        }

        private static void SendReport(string reportFile, string url, string uploadPath)
        {
            var processedZip = string.Empty;
            try
            {
                processedZip = RemoveConfidentialFile(reportFile);
                using (var fileStream = File.OpenRead(processedZip))
                {
                    using (var binaryReader = new BinaryReader(fileStream))
                    {
                        using (var webClient = new WebClient())
                        {
                            webClient.Headers.Add("User-Agent", UserAgentHelper<ReactiveUserAgentHelper>.Instance.UserAgent);
                            fileStream.Seek(0L, SeekOrigin.Begin);
                            webClient.UploadData(new Uri(new Uri(url), uploadPath), binaryReader.ReadBytes((int)fileStream.Length));
                        }
                    }
                }
            }
            finally
            {
                // SendReport has no catch, so errors reach HandleReport, but this finally still
                // removes the temporary copy.
                if (File.Exists(processedZip))
                {
                    File.Delete(processedZip);
                }
            }
        }
    }
}
