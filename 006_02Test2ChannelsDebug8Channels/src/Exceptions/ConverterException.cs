/*
 * Root of the converter exception hierarchy, whose constructors only forward a message and an
 * inner exception to System.Exception.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterException : Exception {
        public ConverterException() { }
        public ConverterException(string message) : base(message) { }
        public ConverterException(string message, Exception innerException) : base(message, innerException) { }
    }
}
