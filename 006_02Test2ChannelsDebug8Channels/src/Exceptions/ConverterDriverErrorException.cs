/*
 * Signals a driver error. Unlike its siblings, the parameterless constructor supplies no message,
 * so System.Exception's generic default message applies.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterDriverErrorException : ConverterDriverException {
        public ConverterDriverErrorException() { }
        public ConverterDriverErrorException(string message) : base(message) { }
        public ConverterDriverErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
