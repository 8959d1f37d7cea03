/*
 * An exception type adding no data of its own, with the usual empty, message, and
 * message-plus-inner constructors.
 */
using System;

namespace MelnoZa.Common.Exceptions
{
    public class ChannelTagException : Exception
    {
        public ChannelTagException()
        {
        }

        public ChannelTagException(string message) : base(message)
        {
        }

        public ChannelTagException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
