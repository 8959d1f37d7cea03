// Stands in for the vendor's crash-report server (outside code) that 013 ReportBuilder uploads to.
// A small HTTP listener on this machine, started by the tests, that stores what is sent to it:
//   POST <UploadPath>                         crash report zip (HandleReport)      -> upload-N.zip
//   GET  /api/hangs/upload-url?device_id=ID   a presigned address for a hang report (JSON string)
//   POST /  (multipart: attachments[0]file, jsonPayload naming the presigned address as message_url)
//                                             hang report (HandleHangReport)       -> hang-N.zip + hang-N.json
// A hang report whose message_url this server did not hand out is refused (403).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CrashReportServerStub
{
    public sealed class CrashReportServer : IDisposable
    {
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> issuedUrls = new HashSet<string>();
        private readonly string baseUrl;
        private int count;

        /// <summary>Starts listening on <paramref name="url"/> (http://127.0.0.1:port) and stores into <paramref name="storeDirectory"/>.</summary>
        public CrashReportServer(string url, string uploadPath, string storeDirectory)
        {
            baseUrl = url.TrimEnd('/');
            UploadPath = uploadPath;
            StoreDirectory = storeDirectory;
            Directory.CreateDirectory(storeDirectory);
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string UploadPath { get; }

        public string StoreDirectory { get; }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    var answer = new MemoryStream();
                    lock (issuedUrls)
                    {
                        try
                        {
                            response.StatusCode = Handle(context.Request, answer);
                        }
                        catch (Exception)
                        {
                            response.StatusCode = 500;
                        }
                    }

                    answer.WriteTo(response.OutputStream);
                }
            }
        }

        private int Handle(HttpListenerRequest request, Stream answer)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path == UploadPath)
            {
                File.WriteAllBytes(Path.Combine(StoreDirectory, $"upload-{++count}.zip"), body);
                return 200;
            }

            if (request.HttpMethod == "GET" && path == "/api/hangs/upload-url" && !string.IsNullOrEmpty(request.QueryString["device_id"]))
            {
                var url = $"{baseUrl}/hangs/{Uri.EscapeDataString(request.QueryString["device_id"])}/{Guid.NewGuid():N}";
                issuedUrls.Add(url);
                var json = Encoding.UTF8.GetBytes("\"" + url + "\"");
                answer.Write(json, 0, json.Length);
                return 200;
            }

            if (request.HttpMethod == "POST" && path == "/" && request.ContentType != null && request.ContentType.StartsWith("multipart/form-data"))
            {
                var parts = ReadMultipart(body, request.ContentType.Substring(request.ContentType.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"'));
                if (!parts.TryGetValue("jsonPayload", out var payload) || !parts.TryGetValue("attachments[0]file", out var file))
                {
                    return 400;
                }

                var messageUrl = Regex.Match(Bytes.GetString(payload), "\"message_url\"\\s*:\\s*\"([^\"]*)\"");
                if (!messageUrl.Success || !issuedUrls.Remove(messageUrl.Groups[1].Value))
                {
                    return 403;
                }

                ++count;
                File.WriteAllBytes(Path.Combine(StoreDirectory, $"hang-{count}.zip"), file);
                File.WriteAllBytes(Path.Combine(StoreDirectory, $"hang-{count}.json"), payload);
                return 200;
            }

            return 404;
        }

        private static Dictionary<string, byte[]> ReadMultipart(byte[] body, string boundary)
        {
            var parts = new Dictionary<string, byte[]>();
            foreach (var part in Bytes.GetString(body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = Regex.Match(part, "name=\"?([^\";\r\n]+)\"?");
                if (headerEnd < 0 || !name.Success || name.Index > headerEnd)
                {
                    continue;
                }

                var content = part.Substring(headerEnd + 4);
                parts[name.Groups[1].Value] = Bytes.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content);
            }

            return parts;
        }
    }
}
