/// <summary>
/// Defines views of a processing step's outcome: error state, description, report section and
/// string form. The derived interfaces add a comment, a typed enum value or a number.
/// </summary>
internal interface IStepDetails : BatteryTest.Interfaces.IProcessingStep
{
    bool Error { get; }

    string Description { get; }

    BatteryTest.ResultSection Section { get; }

    string StringValue { get; }
}

internal interface ICommentedStep : IStepDetails, BatteryTest.Interfaces.IProcessingStep
{
    string Comment { get; }
}

internal interface IEnumStep<T> : IEnumResult, IStepDetails, BatteryTest.Interfaces.IProcessingStep
{
    T EnumValue { get; }
}

internal interface IValueStep : IStepDetails, BatteryTest.Interfaces.IProcessingStep
{
    double Value { get; }
}

internal interface IResultProvider
{
    BatteryTest.TestResult Result { get; }
}
