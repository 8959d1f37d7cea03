/*
 * OBD-II protocols as bytes. Unknown is 8, so a default value reads as SAEJ1850PWM, not Unknown.
 */
namespace Velbebex.Automotive.OBD;

public enum ObdiiProtocol : byte
{
    SAEJ1850PWM,
    SAEJ1850VPW,
    ISO9141,
    ISO14230,
    ISO15765,
    Iso15765_11bit,
    Iso15765_11bitCan29Filter,
    Iso15765_29bit,
    Unknown
}
