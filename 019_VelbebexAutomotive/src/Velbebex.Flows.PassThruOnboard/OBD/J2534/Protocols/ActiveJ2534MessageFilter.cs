/*
 * Holds a filter's id together with optional accepted-message parameters, both set once in the
 * constructor and only read afterwards.
 */
using System.ComponentModel;
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
  [ImmutableObject(true)]
  public class ActiveJ2534MessageFilter
  {
    private readonly uint filterId;
    private readonly AcceptedMessagesFilter filterParameters;

    /// <summary>
    /// Leaving filterParameters out stores null, so FilterParameters can return null and readers
    /// must check it.
    /// </summary>
    public ActiveJ2534MessageFilter(
      uint filterId,
      AcceptedMessagesFilter filterParameters = null)
    {
      this.filterId=filterId;
      this.filterParameters=filterParameters;
    }

    public uint FilterId
    {
      get => filterId;
    }

    public AcceptedMessagesFilter FilterParameters
    {
      get => filterParameters;
    }
  }
}
