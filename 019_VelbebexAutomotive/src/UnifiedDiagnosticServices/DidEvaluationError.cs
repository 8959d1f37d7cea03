/*
 * Outcome codes for evaluating a data identifier response and its scaling step.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public enum DidEvaluationError
{
    /// <summary>
    /// Successful is 0, so a default or unset value reads as success.
    /// </summary>
    Successful,
    ExpressionNotUnderstood,
    SizeOfReceivedResponseDataInsufficient,
    DeclaredSizeInBytesInsufficient,
    ExpressionEvaluationFailed,
    OverflowOccurred,
    ResponseDataWasNull,
    ScalingExpressionNotUnderstood,
    OverflowOccurredDuringScaling,
    ScalingExpressionEvaluationFailed
}
