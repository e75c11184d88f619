/*
 * Tests for media map text: MediaMapCollection parses entries from a TextReader and Write writes
 * them back, parse failures come out as FormatException, SortByMediumId orders entries, and
 * ChangerMedia and MediaMapEntry check barcodes. Each test builds its map from an inline string.
 */
using System;
using System.IO;
using Firestreamer.Driver;
using Xunit;

namespace Firestreamer.Tests.Driver
{
	public class MediaMapTests
	{
		[Fact]
		public void ReadAndWriteKeepMediumOptions()
		{
			// The comment line and the blank line add no entry, so the map has 2 entries; the
			// first has the RO, NEW and 500 options after its URI.
			MediaMapCollection map = new MediaMapCollection(new StringReader(
				"; comment\r\nS1|ABC001|file://C:\\m\\ABC001.img*RO*NEW*500\r\n\r\nD*|-|drive://E:\r\n"));
			Assert.Equal(2, map.Count);
			Assert.True(map[0].ReadOnlyMedium && map[0].AutoCreatedMedium && map.AutoCreatedMediaPresent);
			Assert.Equal(500, map[0].MediumMaximumSizeMegabytes);
			Assert.Equal(MediumUriType.DriveMedia, map[1].MediumUriType);
			// "D*" names no element number, so ChangerElementNumber is null.
			Assert.Null(map[1].ChangerElementNumber);
			StringWriter written = new StringWriter();
			map.Write(written);
			// The output has no comment or blank line. Newlines are changed to CRLF so the
			// comparison holds whatever Environment.NewLine is.
			Assert.Equal("S1|ABC001|file://C:\\m\\ABC001.img*RO*NEW*500\r\nD*|-|drive://E:\r\n", written.ToString().Replace(Environment.NewLine, "\r\n"));
		}

		[Fact]
		public void ParseErrorNamesTheLine()
		{
			FormatException ex = Assert.Throws<FormatException>(() => new MediaMapCollection(new StringReader(
				"S1|A|file://C:\\a.img\r\n; comment\r\nX1|B|file://C:\\b.img\r\n")));
			// The bad "X1" entry is on the third physical line, counting the comment line, so the
			// message must contain "3".
			Assert.Contains("3", ex.Message);
			Assert.IsType<MediaMapException>(ex.InnerException);
			// Each of these is refused: too few fields, an unknown URI scheme, and an unknown
			// option.
			Assert.Throws<FormatException>(() => new MediaMapCollection(new StringReader("S1|A")));
			Assert.Throws<FormatException>(() => new MediaMapCollection(new StringReader("S1|A|tape://x")));
			Assert.Throws<FormatException>(() => new MediaMapCollection(new StringReader("S1|A|file://C:\\a.img*FAST")));
			Assert.Throws<MediaMapException>(() => ChangerMedia.ParseChangerElement(""));
		}

		[Fact]
		public void SortByMediumIdOrdersOneLoadOnly()
		{
			MediaMapCollection map = new MediaMapCollection(new StringReader("S1|A|file://C:\\a.img|30002\r\nS2|B|file://C:\\b.img|30000\r\nS3|C|file://C:\\c.img|30001"));
			map.SortByMediumId();
			// The trailing fields 30000 (B), 30001 (C) and 30002 (A) give the sorted order B, C,
			// A.
			Assert.Equal(new[] { "B", "C", "A" }, map.ConvertAll(e => e.MediumBarcode).ToArray());
			Assert.Equal(3, map[0].MediumId.MediaMapSerialNumber);
			map[0].MediumId = new MediumId(0x40000);
			// Once an entry's MediumId is replaced, a second sort throws.
			Assert.Throws<InvalidOperationException>(() => map.SortByMediumId());
		}

		[Fact]
		public void BarcodeRules()
		{
			// Upper-case letters, digits and underscores pass; lower case, a "CLN" prefix and 37
			// characters fail.
			Assert.True(ChangerMedia.IsBarcodeValid("AB_09"));
			Assert.False(ChangerMedia.IsBarcodeValid("ab1"));
			Assert.False(ChangerMedia.IsBarcodeValid("CLN001"));
			Assert.False(ChangerMedia.IsBarcodeValid(new string('A', 37)));
			MediaMapEntry entry = new MediaMapEntry("S1|-|file://C:\\a.img");
			// A "-" barcode raises no complaint, but "A-1" does.
			Assert.Null(entry.ValidateMediumBarcode());
			entry.MediumBarcode = "A-1";
			Assert.NotNull(entry.ValidateMediumBarcode());
		}
	}
}
