namespace Velbebex.Automotive.OBD;

public enum ObdiiProtocol : byte
{
    SAEJ1850PWM,
    SAEJ1850VPW,
    ISO9141,
    ISO14230,
    ISO15765
}
