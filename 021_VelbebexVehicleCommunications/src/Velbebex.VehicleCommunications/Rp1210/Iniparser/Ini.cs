using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.VehicleCommunications.Rp1210
{
	/// <summary>
	/// Reads and writes INI-files
	/// </summary>
	/// <remarks>
	/// Section names are case insensitive.
	/// Trims whitespace from each line.
	/// A line with ; as first non-whitespace character is a comment and is kept when saving, as are blank lines.
	/// Name/value pairs are written as name=value e.g. "Value=Something".
	/// </remarks>
	public class Ini
	{
		private readonly string _path;
		/// <summary>
		/// Section names match case-insensitively, so "[Vendor]" and "[vendor]" share one entry.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> _sections = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);

		public Ini(string file)
		{
			_path = file;
			// A missing file leaves no sections, not even the default one, until Load or
			// WriteValue adds them.
			if (File.Exists(file))
			{
				Load();
			}
		}

		public void Load()
		{
			var content = File.ReadAllText(_path);
			// The default section should just be "", but there can be comments.
			var section = new System.Collections.Generic.Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			_sections[""] = section;

			// Splits on '\n' only, and Trim removes the '\r' of CRLF lines. Empty pieces are
			// dropped before numbering, so Number counts only the kept lines.
			var lines = content.Split(LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries).Select((line, index) => new { Line = line.Trim(), Number = index });
			foreach (var line in lines)
			{
				var text = line.Line;

				// Comments and blank lines are kept under a numbered key so they can be written back
				if (text.StartsWith(";") || string.IsNullOrWhiteSpace(text))
				{
					// The index is unique within the file, so Add never meets a duplicate. The ";"
					// prefix keeps these keys apart from properties, which never start with ';'.
					section.Add($";{line.Number}", text);
					continue;
				}

				// Starts a section?
				if (text.StartsWith("["))
					// Ends a section?
					if (text.EndsWith("]"))
					{
						// Create section
						section = new System.Collections.Generic.Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
						// "[J1939]" gives "J1939". A repeated header replaces the earlier
						// section's entries.
						_sections[text.Substring(1, text.Length - 1 - 1)] = section;
						continue;
					}

				// Name/value pairs
				var equalSign = text.IndexOf("=");
				switch ( equalSign )
				{
					case -1:
						// If there is no = sign then create a empty property
						section[text] = string.Empty;
						break;
					default:
						// Name/value pairs
						section[text.Substring(0, equalSign)] = text.Substring(equalSign + 1);
						break;
				}
			}
		}

		public string GetValue( string key )
		{
			return this.GetValue( key, string.Empty, string.Empty );
		}

		public string GetValue( string key, string section )
		{
			return this.GetValue( key, section, string.Empty );
		}

		public string GetValue( string key, string section, string @default )
		{
			if ( !( this._sections.TryGetValue( section, out var values ) ) )
			{
				return @default;
			}

			if ( !( values.TryGetValue( key, out var value ) ) )
			{
				return @default;
			}

			return value;
		}

		public void Save()
		{
			var sb = new StringBuilder();

			foreach ( var section in this._sections )
			{
				// Default section never gets a title
				if ( section.Key != string.Empty )
				{
					sb.AppendFormat( CultureInfo.InvariantCulture, "[{0}]", section.Key );
					sb.AppendLine();
				}

				foreach ( var kvp in section.Value )
				{
					// Comments and blank lines are written back as they were
					if ( kvp.Key.StartsWith( ";" ) )
					{
						sb.AppendLine( kvp.Value );
					}
					else
					{
						sb.AppendFormat( CultureInfo.InvariantCulture, "{0}={1}", kvp.Key, kvp.Value );
						sb.AppendLine();
					}
				}

				// Empty line at end of section
				if ( !Ini.EndsWithNewline( sb ) )
				{
					sb.AppendLine();
				}
			}

			File.WriteAllText( this._path, sb.ToString() );
		}


		public void WriteValue( string key, string value )
		{
			this.WriteValue( key, string.Empty, value );
		}

		public void WriteValue( string key, string section, string value )
		{
			System.Collections.Generic.Dictionary<string, string> sectionItems;

			if ( this._sections.TryGetValue( section, out sectionItems ) )
			{
				sectionItems[ key ] = value;
			}
			else
			{
				// Keys in a section created here compare case-sensitively, unlike keys in loaded
				// sections.
				sectionItems = new System.Collections.Generic.Dictionary<string, string>();
				this._sections.Add( section, sectionItems );

				sectionItems[ key ] = value;
			}
		}

		public string[] GetKeys( string section )
		{
			if ( !( this._sections.TryGetValue( section, out var keys ) ) )
			{
				return System.Array.Empty<string>();
			}
			// Loaded sections also return the ";N" keys of comments and blank lines.
			return keys.Keys.ToArray();
		}

		public string[] GetSections()
		{
			return this._sections.Keys.Where( x => x != string.Empty ).ToArray();
		}

		private static readonly char[] LINE_SEPARATORS = new[] { '\n' };

		private static bool EndsWithNewline( StringBuilder sb )
		{
			if ( sb.Length < 4 )
			{
				if ( sb.Length < 2 )
				{
					return sb.Length == 0;
				}
				return sb[ sb.Length - 2 ] == '\r' && sb[ sb.Length - 1 ] == '\n';
			}
			return sb[ sb.Length - 4 ] == '\r' && sb[ sb.Length - 3 ] == '\n' && sb[ sb.Length - 2 ] == '\r' && sb[ sb.Length - 1 ] == '\n';
		}
	}
}
