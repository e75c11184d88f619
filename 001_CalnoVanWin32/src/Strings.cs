using System;
using System.IO;

namespace CalnoVan
{
    /// <summary>
    /// String helpers that treat null as the empty string.
    /// </summary>
    public static class Strings
    {
        private const string Ellipsis = "...";

        public static bool IsEmpty(string value)
        {
            return value == null || value.Length == 0;
        }

        public static string SafeString(string value)
        {
            return value ?? String.Empty;
        }

        public static string SafeStringTrim(string value)
        {
            return value == null ? String.Empty : value.Trim();
        }

        /// <summary>
        /// Shortens a string to at most maxLength characters by replacing its start with "...",
        /// so the end (for example the file name of a path) stays readable.
        /// </summary>
        public static string LeftEllipsis(string value, int maxLength)
        {
            value = SafeString(value);
            if (value.Length <= maxLength)
                return value;
            if (maxLength <= Ellipsis.Length)
                return value.Substring(value.Length - maxLength);
            return Ellipsis + value.Substring(value.Length - (maxLength - Ellipsis.Length));
        }

        /// <summary>
        /// Joins a folder and a file name with exactly one directory separator between them.
        /// </summary>
        public static string AppendFileName(string folder, string fileName)
        {
            folder = SafeString(folder);
            fileName = SafeString(fileName).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (folder.Length == 0)
                return fileName;
            char last = folder[folder.Length - 1];
            if (last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar)
                return folder + fileName;
            return folder + Path.DirectorySeparatorChar + fileName;
        }
    }
}
