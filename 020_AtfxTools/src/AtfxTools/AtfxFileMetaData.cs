using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

namespace AtfxTools;

// Allows specification of metadata to be written to the ATFX file.
public class AtfxFileMetaData
{
    private string exportedBy;
    private string exporter;
    private string exporterVersion;
    private string shortDescription;
    private string longDescription;

    // Creates instance of AtfxFileMetaData.
    public AtfxFileMetaData(string exportedBy = null, string exporter = null, string exporterVersion = null,
        string shortDescription = null, string longDescription = null)
    {
        // Null arguments become empty strings here. The setters do not do this, so assigning null
        // later keeps the null.
        this.exportedBy = exportedBy ?? string.Empty;
        this.exporter = exporter ?? string.Empty;
        this.exporterVersion = exporterVersion ?? string.Empty;
        this.shortDescription = shortDescription ?? string.Empty;
        this.longDescription = longDescription ?? string.Empty;
    }

    // Gets or sets exported by.
    public string ExportedBy
    {
        get
        {
            return this.exportedBy;
        }
        set
        {
            this.exportedBy = value;
        }
    }

    // Gets or sets exporter.
    public string Exporter
    {
        get
        {
            return this.exporter;
        }
        set
        {
            this.exporter = value;
        }
    }

    // Gets or sets exporter version.
    public string ExporterVersion
    {
        get
        {
            return this.exporterVersion;
        }
        set
        {
            this.exporterVersion = value;
        }
    }

    // Gets or sets short description.
    public string ShortDescription
    {
        get
        {
            return this.shortDescription;
        }
        set
        {
            this.shortDescription = value;
        }
    }

    // Gets or sets long description.
    public string LongDescription
    {
        get
        {
            return this.longDescription;
        }
        set
        {
            this.longDescription = value;
        }
    }
}
