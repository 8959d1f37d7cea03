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
    }

    public enum TestResult
    {
        Pass,
        Warn,
        Fail,
        None
    }
}
