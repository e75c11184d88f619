/*
 * Holds media map entries parsed from text, one entry per line. Blank lines and lines starting
 * with ';' are skipped, and a flag records when any entry names an auto-created medium. Read
 * appends to the current list without clearing it. Write emits one line per entry, either to a
 * caller's writer or to a file in UTF-8 or UTF-16; WriteToUnicodeTempFile writes to a fresh temp
 * file and returns its path. SortByMediumId orders entries by sequence number within one media-map
 * serial number.
 */
namespace Firestreamer.Driver
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Reflection;
  using System.Text;
 
  using CalnoVan;
 
  [DefaultMember("Item")]
  public class MediaMapCollection : List<MediaMapEntry>
  {
    public MediaMapCollection(String fileName)
    {
      Read(fileName);
    }
 
    public MediaMapCollection(TextReader textReader)
    {
      Read(textReader, false);
    }
 
    public MediaMapCollection()
    {
    }
 
    public Boolean AutoCreatedMediaPresent
    {
      get { return m_AutoCreatedMediaPresent; }
      set { m_AutoCreatedMediaPresent = value; }
    }
 
    public void Read(String fileName)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      StreamReader reader = null;
      try
      {
        // Encoding.Default is used unless a byte-order mark says otherwise, because the final
        // argument turns on BOM detection.
        reader = new StreamReader(fileName, Encoding.Default, true);
        Read(reader);
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
    } // Read(fileName)
 
    public void Read(TextReader textReader, Boolean needOneEntryOnly)
    {
      if (textReader == null)
        throw new ArgumentNullException("textReader");
      // Counts every physical line, comments and blanks included, so error messages point at the
      // real line in the file.
      Int32 lineNumber = 1;
      String line;
      while ((line = textReader.ReadLine()) != null)
      {
        try
        {
          if (!IsCommentLineOrEmpty(line))
          {
            MediaMapEntry entry = new MediaMapEntry(line);
            Add(entry);
            // The flag is only ever set here, never cleared, so it stays true after appending
            // entries that are not auto-created.
            if (entry.MediumUri.AutoCreatedMedium)
              AutoCreatedMediaPresent = true;
            // Stops after the first real entry; comment lines before it are still skipped.
            if (needOneEntryOnly)
              break;
          }
        }
        catch (Exception ex)
        {
          // Any parse or add failure is rethrown as a FormatException with the 1-based line
          // number, the line shortened to 30 characters and the inner message; reading stops at
          // that line.
          throw new FormatException(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("UnableToParseMediaMap"),
                                                  lineNumber, Strings.LeftEllipsis(line, 30), ex.Message), ex);
        }
        lineNumber++;
      }
    } // Read(textReader, needOneEntryOnly)
 
    public void Read(TextReader textReader)
    {
      Read(textReader, false);
    }
 
    public void Write(String fileName, Boolean unicode)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      StreamWriter writer = null;
      try
      {
        Encoding encoding = unicode ? Encoding.Unicode : Encoding.UTF8;
        // Overwrites any existing file (append = false).
        writer = new StreamWriter(fileName, false, encoding);
        Write(writer);
      }
      finally
      {
        if (writer != null)
          writer.Close();
      }
    } // Write(fileName, unicode)
 
    public void Write(TextWriter textWriter)
    {
      if (textWriter == null)
        throw new ArgumentNullException("textWriter");
      for (Int32 i = 0; i < Count; i++)
      {
        MediaMapEntry entry = this[i];
        String line;
        try
        {
          line = entry.ToMediaMapString(false);
        }
        catch (Exception ex)
        {
          // The reported entry number is 1-based. Earlier entries have already been written to the
          // writer when this is thrown.
          throw new MediaMapException(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("UnableToConvertMediaMapEntryToLine"),
                                                    i + 1, ex.Message), ex);
        }
        textWriter.WriteLine(line);
      }
    } // Write(textWriter)
 
    public String WriteToUnicodeTempFile()
    {
      String tempFileName = Controller.GetLocalTempFileName();
      try
      {
        Write(tempFileName, true);
      }
      catch (Exception ex)
      {
        // The partial temp file is deleted before the IOException is raised. On success the caller
        // owns the returned file.
        File.Delete(tempFileName);
        throw new IOException(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("UnableToWriteFile"),
                                            Strings.SafeString(tempFileName), ex.Message), ex);
      }
      return tempFileName;
    } // WriteToUnicodeTempFile()
 
    public void SortByMediumId()
    {
      // The comparison throws for any pair it cannot order. List.Sort reports that as an
      // InvalidOperationException wrapping the MediaMapException.
      Sort(new Comparison<MediaMapEntry>(ComparisonByMediumId));
    }
 
    public static Boolean IsCommentLineOrEmpty(String line)
    {
      // A null line throws here because Trim is called on it.
      line = line.Trim();
      return (line.Length == 0 || line.StartsWith(";", StringComparison.OrdinalIgnoreCase));
    }
 
    private static Int32 ComparisonByMediumId(MediaMapEntry e1, MediaMapEntry e2)
    {
      // The same object compares equal without checking its id.
      if (Object.ReferenceEquals(e1, e2))
        return 0;
      MediumId id1 = e1.MediumId;
      MediumId id2 = e2.MediumId;
      // Orders two entries only if both serial numbers are positive and equal and the ids differ.
      // For example serial 7 sequence 2 against serial 7 sequence 5 returns a negative value.
      // Equal ids, different serials or a serial of 0 throw instead.
      if (id1.MediaMapSerialNumber > 0 && id2.MediaMapSerialNumber > 0 && !(id1 == id2)
          && id1.MediaMapSerialNumber == id2.MediaMapSerialNumber)
        return id1.MediumSequenceNumber.CompareTo(id2.MediumSequenceNumber);
      throw new MediaMapException(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("MediaMapInvalidMediaIDs"),
                                                id1, id2));
    } // ComparisonByMediumId(e1, e2)
 
    Boolean m_AutoCreatedMediaPresent;
  } // class MediaMapCollection
}
