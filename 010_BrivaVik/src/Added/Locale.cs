namespace BrivaVik
{
	/// <summary>Translates the library's messages; the messages are written in English, so each is its own text.</summary>
	internal static class Locale
	{
		public static string GetText(string text) => text;
	}
}
