/*
 * Tests CalnoVan's byte-size formatting, null-tolerant emptiness checks, left ellipsis, list
 * joining and drive-letter detection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using CalnoVan;
using Xunit;

namespace Firestreamer.Tests.CalnoVan
{
    public class StringsTests
    {
        /// <summary>
        /// Each unit divides by 1024 and the value is cut to three digits: 23506 / 1024 = 22.955
        /// gives 22.9, 2400000000 / 1073741824 = 2.235 gives 2.23.
        /// </summary>
        [Theory]
        [InlineData(1023L, "1023 bytes")]
        [InlineData(1340L, "1.30 KB")]     // truncated, not rounded (1.308)
        [InlineData(23506L, "22.9 KB")]
        [InlineData(1023999L, "999 KB")]
        [InlineData(1024000L, "0.97 MB")]  // 1000 KB and more moves to the next unit
        [InlineData(2400000000L, "2.23 GB")]
        public void StrFormatByteSizeKeepsThreeTruncatedDigits(long size, string expected)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes the decimal point "." as the expected strings have it;
            // finally restores the thread's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { Assert.Equal(expected, Win32Api.StrFormatByteSize(size)); }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Fact]
        public void NullCollectionsAreEmpty()
        {
            Assert.True(Arrays.IsEmpty((List<int>)null));
            // IsEmpty is an extension method, so calling it on a null reference passes null in
            // rather than throwing.
            Assert.True(((Collection<string>)null).IsEmpty());
            Assert.False(new Collection<string> { "x" }.IsEmpty());
        }

        [Fact]
        public void LeftEllipsisKeepsTheEnd()
        {
            Assert.Equal("short", Strings.LeftEllipsis("short", 10));
            // The 36-character input keeps only its last 7 characters after "...", giving exactly
            // 10.
            Assert.Equal("...3456789", Strings.LeftEllipsis("abcdefghijklmnopqrstuvwxyz0123456789", 10));
            Assert.Equal(string.Empty, Strings.LeftEllipsis(null, 10));
        }

        [Fact]
        public void ListToStringOptionsDropNullAndEmptyParts()
        {
            List<string> parts = new List<string> { "a", null, "", "b" };
            // SkipNullComponents drops only the null, so the empty string still adds a separator:
            // two bars in a row.
            Assert.Equal("a||b", parts.ListToString(CultureInfo.InvariantCulture, null, "|", ListToStringOptions.SkipNullComponents));
            Assert.Equal("a|b", parts.ListToString(CultureInfo.InvariantCulture, null, "|", ListToStringOptions.IgnoreEmptyComponents));
        }

        [Theory]
        [InlineData("c:\\dir", true)]
        [InlineData("1:\\", false)]
        [InlineData("C", false)]
        [InlineData("\\\\server\\share", false)]
        public void StartsWithDriveLetter(string path, bool expected)
        {
            Assert.Equal(expected, path.StartsWithDriveLetter());
        }
    }
}
