using System.Globalization;
using System.IO;
using System.Text;
using CrashReportServerStub;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CrashReporter.Common.Tests;

public sealed class ReportBuilderTests : IDisposable
{
    /// <summary>
    /// The current user's name is the profile folder's name. Reports must show "user" in its place.
    /// </summary>
    static readonly string UserName = Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
    readonly string folder = Path.Combine(Path.GetTempPath(), "crash-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// These bytes must show as binary in the report and upload unchanged.
    /// </summary>
    readonly byte[] binary = { 0, 1, 2, 255, 254 };

    public ReportBuilderTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    string MakeReportZip()
    {
        var path = Path.Combine(folder, "report.zip");
        // using var closes the archive when the method returns, so the caller gets a complete zip.
        using var zip = new ZipOutputStream(File.Create(path));
        void Add(string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }

        // "{UserName}s" must survive: only the name standing alone is replaced. The \r\n must be
        // kept too.
        Add("trace.txt", Encoding.UTF8.GetBytes($"Log at /home/{UserName}/app.log by {UserName}, not {UserName}s.\r\n"));
        Add("system.xml", Encoding.UTF8.GetBytes($"<system><path>C:\\Users\\{UserName}\\AppData</path></system>"));
        Add("screen.png", binary);
        return path;
    }

    static Dictionary<string, byte[]> ReadZip(string path)
    {
        var entries = new Dictionary<string, byte[]>();
        using var zip = new ZipFile(path);
        foreach (ZipEntry entry in zip)
        {
            using var stream = zip.GetInputStream(entry);
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            // Entries are keyed by name, so the tests can read each file on its own.
            entries[entry.Name] = memory.ToArray();
        }

        return entries;
    }

    [Fact]
    public void BuildReport_ShowsEachFileWithTheUserNameStripped()
    {
        var resources = new CrashReporterResourceManager(CultureInfo.InvariantCulture);

        var report = ReportBuilder.BuildReport(MakeReportZip(), resources, out var errors);

        // An empty errors string means every entry was read.
        Assert.Equal("", errors);
        Assert.Contains("zip extracted Name: trace.txt", report);
        Assert.Contains($"Log at /home/user/app.log by user, not {UserName}s.", report);
        Assert.Contains("<path>C:\\Users\\user\\AppData</path>", report);
        var nl = Environment.NewLine;
        // A binary entry shows only its header and a marker, never its bytes.
        Assert.Contains($"zip extracted Name: screen.png{nl}-----------------------------------------{nl}[Binary file - not included in report]", report);
    }

    [Fact]
    public void BuildReport_MissingZip_GivesTheError()
    {
        // Resources are null here, yet the missing file must still come back as the exception's
        // name in both outputs.
        var report = ReportBuilder.BuildReport(Path.Combine(folder, "none.zip"), null, out var errors);

        Assert.Contains("FileNotFoundException", errors);
        Assert.Contains("FileNotFoundException", report);
    }

    [Fact]
    public void HandleReport_Send_UploadsTheStrippedZipToTheServer()
    {
        var zip = MakeReportZip();
        // The stub listens at the resource manager's URL and stores uploads in its own folder, the
        // first as upload-1.zip.
        using var server = new CrashReportServer(CrashReporterResourceManager.Url, CrashReporterResourceManager.UploadPath, Path.Combine(folder, "server"));

        ReportBuilder.HandleReport(zip, CrashReporterResourceManager.Url, CrashReporterResourceManager.UploadPath, true);

        var uploaded = ReadZip(Path.Combine(server.StoreDirectory, "upload-1.zip"));
        Assert.Equal($"Log at /home/user/app.log by user, not {UserName}s.\r\n", Encoding.UTF8.GetString(uploaded["trace.txt"]));
        Assert.Equal("<system><path>C:\\Users\\user\\AppData</path></system>", Encoding.UTF8.GetString(uploaded["system.xml"]));
        Assert.Equal(binary, uploaded["screen.png"]);
        // Sending leaves nothing beside the report: only report.zip stays.
        Assert.Equal(new[] { "report.zip" }, Directory.GetFiles(folder).Select(Path.GetFileName));
    }

    [Fact]
    public void HandleReport_DontSend_DeletesTheReport()
    {
        var zip = MakeReportZip();

        ReportBuilder.HandleReport(zip, CrashReporterResourceManager.Url, CrashReporterResourceManager.UploadPath, false);

        // Declining to send deletes the report.
        Assert.False(File.Exists(zip));
    }

    [Fact]
    public void HandleHangReport_Send_UploadsToThePresignedAddressAndDeletesTheReport()
    {
        var zip = MakeReportZip();
        using var server = new CrashReportServer(CrashReporterResourceManager.Url, CrashReporterResourceManager.UploadPath, Path.Combine(folder, "server"));

        ReportBuilder.HandleHangReport(zip, CrashReporterResourceManager.Url, true);

        var uploaded = ReadZip(Path.Combine(server.StoreDirectory, "hang-1.zip"));
        Assert.Equal("<system><path>C:\\Users\\user\\AppData</path></system>", Encoding.UTF8.GetString(uploaded["system.xml"]));
        // The hang upload also stores JSON whose message_url points under /hangs/ on the same
        // server.
        Assert.Contains("\"message_url\":\"" + CrashReporterResourceManager.Url + "/hangs/", File.ReadAllText(Path.Combine(server.StoreDirectory, "hang-1.json")));
        // Unlike HandleReport, sending a hang report deletes it afterwards.
        Assert.Empty(Directory.GetFiles(folder));
    }
}
