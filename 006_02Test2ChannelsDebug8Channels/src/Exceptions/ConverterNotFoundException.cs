/*
 * Signals that a converter was not found. The parameterless constructor uses ConverterMessages'
 * not-found text, and the others take the caller's message.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterNotFoundException : ConverterException {
        public ConverterNotFoundException() : base(ConverterMessages.MessageOfNotFound) { }
        public ConverterNotFoundException(string message) : base(message) { }
        public ConverterNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
