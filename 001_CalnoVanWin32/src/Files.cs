/*
 * Copies a byte stream or a text reader to its end in fixed-size blocks. Each IOException from
 * reading, writing or flushing is rethrown as a new IOException whose message names the file and
 * which keeps the original as its inner exception. Other exception types pass through unwrapped.
 */
using System;
using System.Globalization;
using System.IO;

namespace CalnoVan
{
    public static class Files
    {
        /// <summary>
        /// Copies a stream to its end in blocks of bufferSize bytes. A read or write failure
        /// becomes an IOException that names the file (sourceName or destinationName).
        /// </summary>
        public static void CopyStreams(Stream source, string sourceName, Stream destination, string destinationName, int bufferSize, bool flush)
        {
            // With a bufferSize of 0, the first Read asks for 0 bytes and returns 0, so nothing is
            // copied.
            byte[] buffer = new byte[bufferSize];
            while (true)
            {
                int count;
                try { count = source.Read(buffer, 0, buffer.Length); }
                catch (IOException ex) { throw ReadError(sourceName, ex); }
                // Read returns 0 only at the end; a shorter positive count is written and the loop
                // reads again.
                if (count == 0)
                    break;
                try { destination.Write(buffer, 0, count); }
                catch (IOException ex) { throw WriteError(destinationName, ex); }
            }
            // Without flush, data may still sit in the destination's buffer when this returns.
            if (flush)
            {
                try { destination.Flush(); }
                catch (IOException ex) { throw WriteError(destinationName, ex); }
            }
        }

        /// <summary>
        /// Copies text to its end in blocks of bufferSize characters, as the stream overload does.
        /// </summary>
        public static void CopyStreams(TextReader source, string sourceName, TextWriter destination, string destinationName, int bufferSize, bool flush)
        {
            char[] buffer = new char[bufferSize];
            while (true)
            {
                int count;
                try { count = source.Read(buffer, 0, buffer.Length); }
                catch (IOException ex) { throw ReadError(sourceName, ex); }
                if (count == 0)
                    break;
                try { destination.Write(buffer, 0, count); }
                catch (IOException ex) { throw WriteError(destinationName, ex); }
            }
            if (flush)
            {
                try { destination.Flush(); }
                catch (IOException ex) { throw WriteError(destinationName, ex); }
            }
        }

        private static IOException ReadError(string fileName, Exception ex)
        {
            // The message uses the current culture: a failure on "a.txt" reads Unable to read from
            // file "a.txt": followed by the inner exception's message.
            return new IOException(String.Format(CultureInfo.CurrentCulture, "Unable to read from file \"{0}\": {1}", fileName, ex.Message), ex);
        }

        private static IOException WriteError(string fileName, Exception ex)
        {
            return new IOException(String.Format(CultureInfo.CurrentCulture, "Unable to write to file \"{0}\": {1}", fileName, ex.Message), ex);
        }
    }
}
