/*
 * Signals that a converter is disconnected. The parameterless constructor uses ConverterMessages'
 * disconnected text, and the others forward the caller's message and inner exception.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterDisconnectedException : ConverterException {
        public ConverterDisconnectedException() : base(ConverterMessages.MessageOfDisconnected) { }
        public ConverterDisconnectedException(string message) : base(message) { }
        public ConverterDisconnectedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
