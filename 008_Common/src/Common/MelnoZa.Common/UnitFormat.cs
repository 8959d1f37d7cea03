/*
 * Adapts two caller-supplied delegates, one turning a Unit into a number and one into display
 * text, into an IUnitFormat. Differences and multiples are computed on the numbers, then rebuilt
 * through the first value's Base and formatted.
 */
using BrivaVik.Units;

namespace MelnoZa.Common
{
  public class UnitFormat : IUnitFormat
  {
    public UnitFormat(
      Func<Unit, double> valueFormat,
      Func<Unit, string> stringFormat)
    {
      _valueFormat = valueFormat;
      _stringFormat = stringFormat;
    }

    public double Value(Unit unit) => _valueFormat(unit);

    public string FormattedString(Unit unit) => _stringFormat(unit);

    public string FormatDifference(Unit value1, Unit value2)
    {
      // The absolute value makes the result order-independent: values 3 and 5 give 2 either way.
      double diff = Math.Abs(Value(value1) - Value(value2));
      return FormattedString(value1.Base.Create(diff));
    }

    public string FormatMultiple(Unit value, int n)
    {
      double v = Value(value) * n;
      return FormattedString(value.Base.Create(v));
    }

    private Func<Unit, double> _valueFormat;
    private Func<Unit, string> _stringFormat;
  }
}
