/*
 * Bundles a PassThruMessage with its FrameInfo so both travel as one object; the envelope keeps
 * the two references it was given and never replaces them.
 */
using Velbebex.Automotive.OBD.J2534;

internal sealed class PassThruEnvelope
{
    private readonly PassThruMessage message;
    private readonly FrameInfo frameInfo;

    public PassThruEnvelope(PassThruMessage message, FrameInfo frameInfo)
    {
        this.message = message;
        this.frameInfo = frameInfo;
    }

    public PassThruMessage GetMessage()
    {
        return this.message;
    }

    public FrameInfo GetFrameInfo()
    {
        return this.frameInfo;
    }
}
