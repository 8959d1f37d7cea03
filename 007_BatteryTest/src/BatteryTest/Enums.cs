/*
 * Battery system voltages and test outcomes; alias members share one underlying value, so
 * alternative spellings parse to the same result.
 */
namespace BatteryTest
{
    using System.ComponentModel;

    using MelnoZa.Common;

    [TypeConverter(typeof(EnumDescConverter))]
    public enum SystemVoltage
    {
        [Description("12V")]
        Volts12 = 12,
        [Description("24V")]
        Volts24 = 24,
        TwelveVolt = Volts12,
        TwentyFourVolt = Volts24,
        V12 = Volts12,
    }

    public enum TestResult
    {
        Pass,
        Warn,
        Fail,
        None,

        // names the processors give the same results
        Good = Pass,
        GOOD = Pass,
        Marginal = Warn,
        /// <summary>
        /// NOTGOOD maps to Warn, not Fail.
        /// </summary>
        NOTGOOD = Warn,
        Bad = Fail,
        FAIL = Fail,
        Replace = Fail,
    }
}
