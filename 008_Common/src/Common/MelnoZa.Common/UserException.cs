using System;

namespace MelnoZa.Common
{
  /// <summary>
  /// Represents errors due to nonsystem issues.
  /// </summary>
  public class UserException : Exception
  {
    /// <summary>Initializes a new instance of the <see cref="UserException"/> class.</summary>
    public UserException()
    {
    }
  }

  /// <summary>
  /// Represents exceptional actions due to user initiated stop.
  /// </summary>
  public class UserStopException : UserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UserStopException"/> class.
    /// </summary>
    public UserStopException() { }
  }
}
