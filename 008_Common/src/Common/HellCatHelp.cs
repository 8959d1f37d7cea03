/*
 * Keeps one help file path and a main form in static fields and opens that file through WinForms
 * Help.ShowHelp, plus two single-pass HTML scanners. Filename should be set before any ShowHelp
 * call, since every overload passes the shared path, and the navigator-only overload also uses
 * MainForm as the parent window. RemoveAHrefs and GetPageTitle toggle flags on literal tag text,
 * and GetPageTitle uses the two private matchers to look backward and forward from the current
 * index.
 */
using System;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    public static class HellCatHelp
    {
        /// <summary>
        /// Starts empty and changes only through Filename, which has no getter.
        /// </summary>
        private static string helpFile = string.Empty;
        private static Form hellCatMainForm;

        public static string Filename
        {
            set
            {
                helpFile = value;
            }
        }
        public static Form MainForm
        {
            get
            {
               return hellCatMainForm;
            }
            set
            {
               hellCatMainForm = value;
            }
        }
        /// <summary>
        /// Show the helpfile with the default topic
        /// </summary>
        /// <param name="command">TOC, KEY, INDEX, CONTENTS, TOPIC, or FIND</param>
        public static void ShowHelp(HelpNavigator command)
        {
            // Any exception from Help.ShowHelp is discarded, so a failed request gives the caller
            // no sign; the other two overloads do the same.
            try
            {
                Help.ShowHelp(MainForm, helpFile, command);
            }
            catch (Exception)
            {
            }
        }
        public static void ShowHelp(System.Windows.Forms.Control parent, string keyword)
        {
            try
            {
                Help.ShowHelp(parent, helpFile, keyword);
            }
            catch (Exception)
            {
            }
        }
        public static void ShowHelp(System.Windows.Forms.Control parent, HelpNavigator command, object parameter)
        {
            try
            {
                Help.ShowHelp(parent, helpFile, command, parameter);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Drops each "&lt;a" and everything after it up to and including the next "&lt;/a&gt;",
        /// linked text too; empty input returns null and null input throws.
        /// </summary>
        public static string RemoveAHrefs(string html)
        {
            bool insideAhref = false;
            int x = 0;
            string retVal = null;

            while (x < html.Length)
            {
                char tmp = html[x];
                // Tag checks run only from index 6 to the second-to-last character, so the first
                // six characters and the last one are never tested. Example: in "hello <a>t</a>!!"
                // the anchor opens at 6 and closes at x=14, which sees "</a>" behind it, giving
                // "hello !!".
                if (x < html.Length - 1 && x >= 6)
                {
                    if (html[x] == '<' && html[x + 1] == 'a')
                        insideAhref = true;
                    else if (insideAhref && html[x - 1] == '>' && html[x - 2] == 'a' && html[x - 3] == '/' && html[x - 4] == '<')
                        insideAhref = false;
                }

                if (insideAhref == false)
                    retVal += tmp;

                x++;
            }
            return retVal;    
        }

        /// <summary>
        /// Returns the text between the '&gt;' closing the first "&lt;title" tag and
        /// "&lt;/title&gt;", matched case-sensitively; null when nothing is collected.
        /// </summary>
        public static string GetPageTitle(string html)
        {
            bool insideTitle = false;
            bool insideTitleTag = false;
            int x = 0;
            string retVal = null;

            while (x < html.Length)
            {
                char tmp = html[x];
                if (x > 0)
                {
                    // Tests the characters ending just before x, so the tag flag is set one step
                    // after "<title" is passed, and the next '>' starts the title text. Example:
                    // "<title>Hi</title></head>" sets the flag at x=6, starts at x=7 and stops at
                    // x=9, giving "Hi".
                    if (MatchesEndingAt("<title", html, x - 1))
                        insideTitleTag = true;
                    else if (insideTitleTag && html[x - 1] == '>')
                    {
                        insideTitleTag = false;
                        insideTitle = true;
                    }
                    if (insideTitle && MatchesAt("</title>", html, x))
                        insideTitle = false;
                    if (insideTitle)
                        retVal += tmp;
                }

                x++;
            }
            return retVal;
        }

        /// <summary>
        /// True only if test appears at start and at least one more character follows it; an empty
        /// test gives false.
        /// </summary>
        private static bool MatchesAt(string test, string in_str, int start)
        {
            bool match = false;
            string newStr = "";
            int j = 0;
            newStr = test;

            if ((in_str.Length - 1 - start) < test.Length)
                return match;

            for (int x = 0; x < newStr.Length; x++)
            {
                match = (newStr[x] == in_str[start + j++]);

                if (!match)
                    break;
            }

            return match;
        }

        private static bool MatchesEndingAt(string pattern, string str, int start)
        {
            int j = 0;
            int i;
            bool retVal = false;
            bool match = false;

            // Too few characters at or before start to hold the whole pattern.
            if ((start - pattern.Length + 1) < 0)
                return retVal;

            // Compares the pattern backward against str from start downward; an empty pattern
            // leaves match false.
            for (i = (pattern.Length - 1); i >= 0; i--)
            {
                char current = pattern[i];
                match = (str[start - j++] == current);
                if (!match)
                    break;  // Failed, bail.
            }

            if (match)
                retVal = true;

            return retVal;
        }
    }
} // End of namespace HellCat.Common
