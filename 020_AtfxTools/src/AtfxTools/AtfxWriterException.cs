/*
 * Writer-side exception deriving from AtfxException; its three constructors pass message and inner
 * exception unchanged to the base.
 */
using System;

namespace AtfxTools;

[Serializable]
public class AtfxWriterException : AtfxException
{

    public AtfxWriterException() { }
    public AtfxWriterException(string message) : base(message) { }
    public AtfxWriterException(string message, Exception inner) : base(message, inner) { }

}
