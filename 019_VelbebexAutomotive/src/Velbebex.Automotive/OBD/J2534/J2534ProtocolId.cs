/*
 * J2534 protocol ids. J1850Vpw is 1 and the rest count up, so SciBTrans is 10, and inserting a
 * member shifts every later code.
 */
namespace Velbebex.Automotive.OBD.J2534;

public enum J2534ProtocolId : uint
{
    J1850Vpw = 0x01,

    J1850Pwm,

    Iso9141,

    Iso14230,

    Can,

    Iso15765,

    SciAEngine,

    SciATrans,

    SciBEngine,

    SciBTrans
}
