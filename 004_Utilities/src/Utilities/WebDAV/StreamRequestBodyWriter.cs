/*
 * Copies a caller-supplied stream into an HTTP request body in chunks of at most 8192 bytes. It
 * sets the content type and length before it opens the request stream.
 */
using System;
using System.IO;
using System.Net;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Writes a Stream object to an HttpWebRequest body.
    /// </summary>
    public class StreamRequestBodyWriter : IDavRequestBodyWriter
    {
        /// <summary>
        /// Read here but never closed or disposed; the caller keeps ownership.
        /// </summary>
        private Stream contentStream;

        /// <summary>
        /// Private, so every instance must be given a stream.
        /// </summary>
        private StreamRequestBodyWriter() { }

        public StreamRequestBodyWriter(Stream stream)
        {
            contentStream = stream;
        }

        #region IDavRequestBodyWriter Members

        public void Write(HttpWebRequest request)
        {
            // With no stream the request is left untouched and no body is written.
            if (contentStream == null) {
                return;
            }

            request.ContentType = "application/octet-stream";
            // Length counts from the start of the stream while reading begins at its current
            // position, so the stream must be seekable and at position 0 for the byte count to
            // match.
            request.ContentLength = contentStream.Length;

            int bufferSize;
            // Guards the int cast: a 3000-byte stream gets a 3000-byte buffer and a 1 MB stream
            // gets 8192; an empty stream gets a zero-length buffer, Read returns 0 at once and the
            // body stays empty.
            if (request.ContentLength > int.MaxValue) {
                bufferSize = 8192;
            } else {
                bufferSize = Math.Min(8192, (int) request.ContentLength);
            }

            var buffer = new byte[bufferSize];

            // Disposing the request stream finishes the body; the loop ends when Read returns 0 at
            // end of stream.
            using (Stream reqStream = request.GetRequestStream()) {
                int bytesRead;
                do {
                    bytesRead = contentStream.Read(buffer, 0, buffer.Length);
                    if (bytesRead != 0) {
                        reqStream.Write(buffer, 0, bytesRead);
                    }
                } while (bytesRead != 0);
            }
        }

        #endregion
    }
}
