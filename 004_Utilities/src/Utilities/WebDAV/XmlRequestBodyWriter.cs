/*
 * Writes a UTF-8 XML request body to an HttpWebRequest. A caller-supplied delegate fills an
 * XmlTextWriter over an in-memory buffer, so the byte length is known before the request stream
 * opens.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

using log4net;

namespace GARRETRA.EC.Utilities.WebDAV
{
    public class XmlRequestBodyWriter : IDavRequestBodyWriter
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RequestBodyXmlWriter writerDelegate;

        private XmlRequestBodyWriter()
        {
        }

        public XmlRequestBodyWriter(RequestBodyXmlWriter writerDelegate)
        {
            this.writerDelegate = writerDelegate;
        }

        #region IDavRequestBodyWriter Members

        public void Write(System.Net.HttpWebRequest request)
        {
            // With a null delegate, no content type, length or body is set, and the request is
            // sent as it is.
            if (writerDelegate != null)
            {
                request.ContentType = "text/xml";

                // Encode the request as UTF-8
                var ms = new MemoryStream();
                var xw = new XmlTextWriter(ms, Encoding.UTF8);
                xw.Formatting = Formatting.Indented;

                writerDelegate(xw);
                xw.Flush();
                // The buffered bytes are taken once and used both for the logged text and for the
                // body sent below.
                byte[] byteDataArray = ms.ToArray();
                Log.Debug(System.Text.Encoding.ASCII.GetString(byteDataArray));

                // Write the byte array to the stream
                request.ContentLength = ms.Length;
                xw.Close();

                // HttpWebRequest needs ContentLength set before GetRequestStream is called, which
                // is why the whole body is buffered first.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(byteDataArray, 0, byteDataArray.Length);
                }
            }
        }
        #endregion
    }
}
