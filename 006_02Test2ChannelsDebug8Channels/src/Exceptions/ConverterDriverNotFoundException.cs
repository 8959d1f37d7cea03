/*
 * Signals that the driver was not found. The parameterless constructor uses
 * ConverterDriverMessages' not-found text, and the others take the caller's message.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterDriverNotFoundException : ConverterDriverException {
        public ConverterDriverNotFoundException() : base(ConverterDriverMessages.MessageOfNotFound) { }
        public ConverterDriverNotFoundException(string message) : base(message) { }
        public ConverterDriverNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
