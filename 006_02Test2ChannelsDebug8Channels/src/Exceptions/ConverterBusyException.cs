/*
 * Signals that a converter is busy. The parameterless constructor uses the busy text from
 * ConverterMessages, and the others pass the caller's message on.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterBusyException : ConverterException {
        public ConverterBusyException() : base(ConverterMessages.MessageOfBusy) { }
        public ConverterBusyException(string message) : base(message) { }
        public ConverterBusyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
