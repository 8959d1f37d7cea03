// Stands in for .NET 8's System.Text.CompositeFormat, which .NET Framework 4.8 lacks: a format string checked
// once and handed to string.Format, which takes it as the format string. One copy for the host and its plug-ins.
namespace System.Text
{
    public sealed class CompositeFormat
    {
        private CompositeFormat(string format)
        {
            Format = format;
        }

        public string Format { get; }

        public static CompositeFormat Parse(string format)
        {
            if (format == null) throw new ArgumentNullException(nameof(format));
            // Formatting against 32 null arguments makes string.Format throw FormatException for a
            // malformed string or a placeholder index of 32 or more, so Parse fails early.
            string.Format(Globalization.CultureInfo.InvariantCulture, format, new object[32]);
            return new CompositeFormat(format);
        }

        /// <summary>
        /// A null CompositeFormat converts to a null string.
        /// </summary>
        public static implicit operator string(CompositeFormat format) => format?.Format;
    }
}
