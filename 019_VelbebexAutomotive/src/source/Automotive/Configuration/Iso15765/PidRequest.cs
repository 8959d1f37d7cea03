/*
 * Pairs a diagnostic service number with a PID. An instance is built empty, copied from another
 * request, or converted from the JSON-serializable form, whose two text values go through
 * ConfigurationValueConversion.ParseHexOrDecimal.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class PidRequest
{
    public PidRequest()
    {
    }

    /// <summary>
    /// Copies both ints; PidRequestRedirection.DeepClone and the derived class's copy constructor
    /// rely on it.
    /// </summary>
    [SetsRequiredMembers]
    public PidRequest(PidRequest source)
    {
        ServiceNumber = source.ServiceNumber;
        Pid = source.Pid;
    }

    public PidRequest(JsonSerializable.PidRequest source)
    {
        ServiceNumber = ConfigurationValueConversion.ParseHexOrDecimal(source.ServiceNumber);
        Pid = ConfigurationValueConversion.ParseHexOrDecimal(source.Pid);
    }

    private int serviceNumber;

    public int ServiceNumber
    {
        get
        {
            return serviceNumber;
        }
        set
        {
            serviceNumber = value;
        }
    }

    private int pid;

    public int Pid
    {
        get
        {
            return pid;
        }
        set
        {
            pid = value;
        }
    }
}
