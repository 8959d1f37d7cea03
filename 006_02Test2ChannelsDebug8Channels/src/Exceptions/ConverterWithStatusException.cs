/*
 * Converter exception that carries a driver StandardDriverStatusCode, exposed read-only through
 * Status. The status is fixed by the constructor. The parameterless constructor sets no message
 * and leaves the status at the enum's default value.
 */
using System;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices {
    public class ConverterWithStatusException : ConverterException {
        private readonly StandardDriverStatusCode _status;

        public ConverterWithStatusException() { }
        public ConverterWithStatusException(string message, StandardDriverStatusCode status) : base(message) {
            _status = status;
        }
        public ConverterWithStatusException(string message, Exception innerException, StandardDriverStatusCode status) : base(message, innerException) {
            _status = status;
        }

        public StandardDriverStatusCode Status => _status;
    }
}
