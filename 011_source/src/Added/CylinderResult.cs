namespace CylinderCompression.Analyser
{
    /// <summary>
    /// The compression events of one cylinder, one per engine cycle, in the order they happened.
    /// </summary>
    public struct CylinderResult
    {
        public CylinderEvent[] Events { get; set; }
    }
}
