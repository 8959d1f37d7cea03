/*
 * Protocol choices for an ELM327 adapter, numbered 0 to 9 with Automatic as 0, so inserting a
 * member shifts every later value.
 */
namespace Velbebex.Automotive.OBD;

public enum Elm327Protocol
{
    Automatic,

    Saej1850Pwm,

    Saej1850Vpw,

    Iso91412,

    Iso142304KwpSlow,

    Iso142304KwpFast,

    Iso157564Can11Bit500K,

    Iso157564Can29Bit500K,

    Iso157564Can11Bit250K,

    Iso157564Can29Bit250K
}
