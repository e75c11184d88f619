using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalnoVan
{
    [Flags]
    public enum ListToStringOptions
    {
        None = 0,
        /// <summary>Leaves out elements whose text is empty.</summary>
        IgnoreEmptyComponents = 0x1,
        /// <summary>Leaves out null elements (otherwise they are written as empty text).</summary>
        SkipNullComponents = 0x2
    }

    public static class Extensions
    {
        /// <summary>
        /// True when the string starts with a letter A-Z (either case) followed by a colon.
        /// </summary>
        public static bool StartsWithDriveLetter(this string path)
        {
            if (path == null || path.Length < 2 || path[1] != ':')
                return false;
            char letter = Char.ToUpperInvariant(path[0]);
            return letter >= 'A' && letter <= 'Z';
        }

        public static bool IsEmpty(this Collection<string> collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static string ListToString<T>(this IEnumerable<T> list, IFormatProvider provider, string format, string separator, ListToStringOptions options)
        {
            return Arrays.Join(list, provider, format, separator, options);
        }

        public static bool IsNull(this IntPtr handle)
        {
            return handle == IntPtr.Zero;
        }
    }
}
