/*
 * Pairs a text description with raw image bytes.
 */
namespace PropshaftBalancing
{
    internal interface IHasDescription
    {
        string Description { get; }

        byte[] ImageBytes { get; }
    }
}
