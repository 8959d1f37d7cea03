/*
 * Signals missing cranking times as a UserException, adding no members of its own.
 */
using MelnoZa.Common;

namespace BatteryTest.Analyser
{
  public class NoCrankingTimesException : UserException
  {
  }
}
