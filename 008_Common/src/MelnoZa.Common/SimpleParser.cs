/*
 * Replaces every occurrence of each dictionary key in enumeration order, so later keys can match
 * text inserted by earlier replacements.
 */
using System.Collections.Generic;

namespace MelnoZa.Common
{
	public class SimpleParser
	{
		Dictionary<string, string> replacements;

		public SimpleParser(Dictionary<string, string> dict)
		{
			replacements = dict;
		}

		public string Parse(string str)
		{
			string originalStr = (string)str.Clone();
			foreach (string key in replacements.Keys)
			{
				originalStr = originalStr.Replace(key, replacements[key]);
			}

			return originalStr;
		}
	}
}
