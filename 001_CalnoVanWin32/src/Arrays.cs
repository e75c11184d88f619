using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CalnoVan
{
    /// <summary>
    /// Collection helpers; a null collection counts as empty.
    /// </summary>
    public static class Arrays
    {
        public static bool IsEmpty<T>(ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// Tells whether the list holds this very object (not merely an equal one).
        /// </summary>
        public static bool ExistsReferenceEquals(IList list, object item)
        {
            return IndexOfReferenceEquals(list, item) >= 0;
        }

        /// <summary>
        /// Removes the first element that is this very object; returns false when the list is
        /// null or does not hold it.
        /// </summary>
        public static bool SafeRemoveReferenceEquals(IList list, object item)
        {
            int index = IndexOfReferenceEquals(list, item);
            if (index < 0)
                return false;
            list.RemoveAt(index);
            return true;
        }

        public static string ToSimpleList(string separator, IFormatProvider provider, IEnumerable list)
        {
            return ToSimpleListFormat(separator, provider, null, list);
        }

        /// <summary>
        /// Joins the elements with the separator; each element is written with the format (if it
        /// is IFormattable) in the given provider, and a null element as an empty string.
        /// </summary>
        public static string ToSimpleListFormat(string separator, IFormatProvider provider, string format, IEnumerable list)
        {
            return Join(list, provider, format, separator, ListToStringOptions.None);
        }

        internal static string Join(IEnumerable list, IFormatProvider provider, string format, string separator, ListToStringOptions options)
        {
            StringBuilder result = new StringBuilder();
            if (list == null)
                return String.Empty;
            bool first = true;
            foreach (object item in list)
            {
                if (item == null && (options & ListToStringOptions.SkipNullComponents) != 0)
                    continue;
                string text;
                IFormattable formattable = item as IFormattable;
                if (formattable != null)
                    text = formattable.ToString(format, provider);
                else
                    text = Convert.ToString(item, provider) ?? String.Empty;
                if (text.Length == 0 && (options & ListToStringOptions.IgnoreEmptyComponents) != 0)
                    continue;
                if (!first)
                    result.Append(separator);
                result.Append(text);
                first = false;
            }
            return result.ToString();
        }

        private static int IndexOfReferenceEquals(IList list, object item)
        {
            if (list == null)
                return -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (Object.ReferenceEquals(list[i], item))
                    return i;
            }
            return -1;
        }
    }
}
