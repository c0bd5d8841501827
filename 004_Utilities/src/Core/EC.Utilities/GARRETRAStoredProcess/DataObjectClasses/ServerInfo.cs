/*
 * Holds the server details parsed from a server XML element: host, port, status and two messages.
 * The internal constructor reads them from matching child elements. The read-only properties
 * expose them, and ToString writes them back out under the same element names.
 */
using System;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.GARRETRAOnDemand.DataObjectClasses
{
    /// <summary>
    /// Server Information data container
    /// </summary>
    public class ServerInfo
    {
        #region Read-Only Properties

        public string Host
        {
            get { return _sHost; }
        }

        public string Port
        {
            get { return _sPort; }
        }

        public eServerStatus Status
        {
            get { return _eServerStatus; }
        }

        public string SystemMessage
        {
            get { return _sSystemMessage; }
        }

        public string UserMessage
        {
            get { return _sUserMessage; }
        }

        #endregion

        #region Server Status enumeration for internal use

        /// <summary>
        /// Enum.Parse matches these names case-sensitively, so the reply must send "OK" or
        /// "unavailable" exactly. Numeric text such as "1" also parses.
        /// </summary>
        public enum eServerStatus
        {
            Unknown = 0,            // No meaningful status information recognized
            OK = 1,                 // Server [WebApp] is OK
            unavailable = 2         // Server [WebApp] is unavailable
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="XmlElement">XML element containing Server information</param>
        internal ServerInfo(XElement XmlElement)
        {
            // Only direct children are examined, and unrecognised names are ignored. A repeated
            // name overwrites the earlier value, and a missing element leaves its field null, or
            // Unknown for the status.
            foreach (XElement xeNode in XmlElement.Elements())
            {
                switch (xeNode.Name.LocalName)
                {
                    case "metadataServerHost":
                        {
                            _sHost = xeNode.Value;
                            break;
                        }
                    case "metadataServerPort":
                        {
                            _sPort = xeNode.Value;
                            break;
                        }
                    case "serverStatus":
                        {
                            // Enum.Parse throws ArgumentException for empty or unmatched text, and
                            // that case falls back to Unknown.
                            try
                            {
                                _eServerStatus = (eServerStatus)Enum.Parse(typeof(eServerStatus), xeNode.Value);
                            }
                            catch (ArgumentException)
                            {
                                // Invalid value for serverStatus.  Default to unknown.
                                _eServerStatus = eServerStatus.Unknown;
                            }
                            break;
                        }
                    case "systemMessage":
                        {
                            _sSystemMessage = xeNode.Value;
                            break;
                        }
                    case "userMessage":
                        {
                            _sUserMessage = xeNode.Value;
                            break;
                        }
                }
            }
        }

        #endregion

        /// <summary>
        /// Generate XML representation of instance data
        /// </summary>
        /// <returns>String containing XML of object instance</returns>
        public override string ToString()
        {
            // Fills the template with the current values under the invariant culture. The status
            // prints as its enum name, and null strings print as empty elements.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     @"<Server>
	<metadataServerHost>{0}</metadataServerHost>
	<metadataServerPort>{1}</metadataServerPort>
	<serverStatus>{2}</serverStatus>
	<systemMessage>{3}</systemMessage>
	<userMessage>{4}</userMessage>
</Server>",
                                     this.Host,
                                     this.Port,
                                     this.Status,
                                     this.SystemMessage,
                                     this.UserMessage
                                     );
        }

        #region Private Members

        /// <summary>
        /// These backing fields are assigned only in the constructor, which keeps the instance
        /// read-only.
        /// </summary>
        private string _sHost;

        private string _sPort;

        private eServerStatus _eServerStatus;

        private string _sSystemMessage;

        private string _sUserMessage;

        #endregion
    }
}
