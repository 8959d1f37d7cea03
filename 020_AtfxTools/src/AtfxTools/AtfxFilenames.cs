namespace AtfxTools;

// Contains the ATFX filename and the supplemental data filename.
public class AtfxFilenames
{
    private readonly string aftxFilename;
    private readonly string supplementalDataFilename;

    // Creates a new AtfxFilenames with the specified filenames.
    public AtfxFilenames(string aftxFilename,
        string supplementalDataFilename)
    {
        this.aftxFilename = aftxFilename;
        this.supplementalDataFilename = supplementalDataFilename;
    }

    public string AftxFilename
    {
        get
        {
            return this.aftxFilename;
        }
    }

    public string SupplementalDataFilename
    {
        get
        {
            return this.supplementalDataFilename;
        }
    }
}
