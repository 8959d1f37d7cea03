// Stands in for .NET 8's System.Text.CompositeFormat, which .NET Framework 4.8 lacks: a format string checked
// once and handed to string.Format, which takes it as the format string (as 001's and 017's copies do).
namespace System.Text
{
	internal sealed class CompositeFormat
	{
		private CompositeFormat(string format)
		{
			Format = format;
		}

		public string Format { get; }

		public static CompositeFormat Parse(string format)
		{
			ArgumentNullException.ThrowIfNull(format);
			return new CompositeFormat(format);
		}

		public static implicit operator string(CompositeFormat compositeFormat) => compositeFormat.Format;
	}
}
