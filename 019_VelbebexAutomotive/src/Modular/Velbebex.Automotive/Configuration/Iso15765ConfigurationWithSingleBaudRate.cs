/*
 * Pairs one ISO 15765 configuration with a single baud rate. Both are fixed at construction, and
 * the configuration is held by reference, so changes made to that object stay visible here.
 */
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.Configuration;

public class Iso15765ConfigurationWithSingleBaudRate
{
    private readonly Iso15765ConfigurationBase _configuration;
    private readonly UInt32 _baudRate;

    public Iso15765ConfigurationWithSingleBaudRate(Iso15765ConfigurationBase configuration, UInt32 baudRate)
    {
        _configuration = configuration;
        _baudRate = baudRate;
    }

    public Iso15765ConfigurationBase Configuration
    {
        get { return _configuration; }
    }

    public UInt32 BaudRate
    {
        get { return _baudRate; }
    }
}
