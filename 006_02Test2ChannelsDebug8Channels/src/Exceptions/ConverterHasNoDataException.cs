/*
 * Signals that a converter has no data. The parameterless constructor uses ConverterMessages'
 * no-data text, and the others forward the caller's arguments.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterHasNoDataException : ConverterException {
        public ConverterHasNoDataException() : base(ConverterMessages.MessageOfHasNoData) { }
        public ConverterHasNoDataException(string message) : base(message) { }
        public ConverterHasNoDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
