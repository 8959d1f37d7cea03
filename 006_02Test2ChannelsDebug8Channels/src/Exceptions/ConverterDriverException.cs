/*
 * Base for driver-related failures. Because it derives from ConverterException, catching
 * ConverterException also catches every driver exception.
 */
using System;

namespace Velbebex.Devices {
    public class ConverterDriverException : ConverterException {
        public ConverterDriverException() { }
        public ConverterDriverException(string message) : base(message) { }
        public ConverterDriverException(string message, Exception innerException) : base(message, innerException) { }
    }
}
