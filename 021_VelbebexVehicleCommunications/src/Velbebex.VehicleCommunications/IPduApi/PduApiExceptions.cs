/*
 * Exceptions share the abstract PduException base. PduApiException reports API error codes and
 * PduApplicationException reports library-side conditions. ComLogicalLinkDestroyedException
 * derives from PduApplicationException. Static guards turn a status into a throw.
 */
using QuavoRix;

namespace Velbebex.VehicleCommunications.Iso22900;

public class ComLogicalLinkDestroyedException : PduApplicationException
{
    /// <summary>
    /// Chains to the internal string constructor, so Message is empty rather than the runtime's
    /// default text.
    /// </summary>
    public ComLogicalLinkDestroyedException() : base(string.Empty)
    {
    }
    public ComLogicalLinkDestroyedException(string message) : base(message)
    {
    }
    public ComLogicalLinkDestroyedException(string message, Exception innerException) : base(message, innerException)
    {   
    }
    /// <summary>
    /// Throws the parameterless form, with an empty message, whenever the flag is true.
    /// </summary>
    internal static void ThrowIfDestroyed(bool destroyed)
    {
        if (destroyed)
            throw new ComLogicalLinkDestroyedException();
    }
}
public class PduApiException : PduException
{
    public PduApiException()
    {
    }
    public PduApiException(string message) : base(message)
    {
    }
    public PduApiException(string message, Exception innerException) : base(message, innerException)
    {
    }
    /// <summary>
    /// The message is the description EnumTools returns for the error code.
    /// </summary>
    internal PduApiException(DpduErrorCode x) : base(EnumTools.GetDescription(x))
    {
    }
    internal static void ThrowIfError(DpduErrorCode x)
    {
        // Any code other than ERR_FCT_NO_ERR throws, so callers can pass each API return value
        // straight in.
        if (x != DpduErrorCode.ERR_FCT_NO_ERR)
            throw new PduApiException(x);
    }
}
public class PduApplicationException : PduException
{
    public PduApplicationException()
    {
    }
    public PduApplicationException(string message, Exception innerException) : base(message, innerException)
    {
    }
    internal PduApplicationException(string x) : base(x)
    {
    }
}
public abstract class PduException : Exception
{
    protected PduException()
    {
    }
    protected PduException(string message) : base(message)
    {
    }
    protected PduException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
