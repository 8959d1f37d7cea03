/*
 * Signals an incompatible driver version. The parameterless constructor uses
 * ConverterDriverMessages' version text, and the others take the caller's message.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterDriverVersionException : ConverterDriverException {
        public ConverterDriverVersionException() : base(ConverterDriverMessages.MessageOfIncompatibleVersion) { }
        public ConverterDriverVersionException(string message) : base(message) { }
        public ConverterDriverVersionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
