/*
 * Exception type for a filter message limit, with the usual three constructors that forward the
 * message and inner exception to Exception.
 */
using System;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
  [Serializable]
  public class FilterMessageLimitException : Exception
  {
    public FilterMessageLimitException()
    {
    }

    public FilterMessageLimitException(string message)
      : base(message)
    {
    }

    public FilterMessageLimitException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
