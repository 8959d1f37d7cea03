/*
 * Common base for every mask import error in this namespace, so callers can catch all of them with
 * one handler. It is marked serializable and offers the standard message and inner-exception
 * constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

/// <summary>
/// Analyzer rules on serialization are suppressed here instead of adding ISerializable members.
/// </summary>
[System.Serializable]
[SuppressMessage("Major Code Smell", "S3925:\"ISerializable\" should be implemented correctly", Justification = "FxCop has determined that we don't need to worry about this")]
[SuppressMessage("Info Code Smell", "S1133:Deprecated code should be removed", Justification = "FxCop has determined that we still need the serialization constructor")]
public class FrequencyMaskImportException : Exception
{
    public FrequencyMaskImportException()
    {
    }

    public FrequencyMaskImportException(string message)
        : base(message)
    {
    }

    public FrequencyMaskImportException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
