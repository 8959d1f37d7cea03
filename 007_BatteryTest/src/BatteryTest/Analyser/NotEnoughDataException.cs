/*
 * Thrown by SignalsInitialProcessor when the recordings span too short a time. It adds no members
 * to UserStopException.
 */
using MelnoZa.Common;

namespace BatteryTest.Analyser
{
  public class NotEnoughDataException : UserStopException
  {
  }
}
