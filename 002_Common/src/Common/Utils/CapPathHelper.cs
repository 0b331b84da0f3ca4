/*
 * Static string helpers: path normalisation to forward slashes, regex checks for directory and
 * file names, and a title-case conversion that strips spaces and underscores.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Utils
{
    public class CapPathHelper
    {
        public static string UnifyPath(string path)
        {
            // Backslashes are replaced first so that TrimEnd removes every trailing separator,
            // turning a\b\ into a/b; null input returns null.
            return path?.Replace('\\', '/').TrimEnd('/');
        }
    }

    public static class NameValidator
    {
        /// <summary>
        /// The * quantifier means an empty name also passes.
        /// </summary>
        static readonly Regex ValidDirectoryName = new Regex("^[a-zA-Z0-9_\\-]*$");
        /// <summary>
        /// Accepts letters, digits, _, - and + followed by a lower-case .jpg, .bmp or .png
        /// extension; a bare ".png" matches because the stem may be empty.
        /// </summary>
        static readonly Regex ValidFileName = new Regex(@"^[a-zA-Z0-9_\-\+]*\.((jpg)|(bmp)|(png))$");
        public static bool ValidateDirectoryName(string name)
        {
            return ValidDirectoryName.IsMatch(name);
        }

        public static bool ValidateFileName(this string name)
        {
            return ValidFileName.IsMatch(name);
        }
    }

    public static class StringExtensions
    {
        public static string ToCamelCase(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Capitalisation follows Polish culture rules; "my cap list" becomes "My Cap List" and
            // then "MyCapList" once spaces are removed.
            TextInfo textInfo = new CultureInfo("pl-PL", false).TextInfo;
            return textInfo.ToTitleCase(str)
                .Replace("_", string.Empty)
                .Replace(" ", string.Empty);
        }
    }
}
