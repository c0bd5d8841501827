/*
 * Holds one service entry from the registry XML. The constructor walks the child elements of a
 * service node and copies the text of the ones it recognises into fields. Read-only properties
 * expose these fields, and only code in this assembly can create an instance.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GARRETRA.EC.Directory
{
    public class ServiceMetadata
    {
        private string name;
        private string serviceInterface;
        private string serviceType;
        private string url;
        private Uri uri;
        private string version;

        #region Constructor

        /// <summary>
        /// Unrecognised child elements are ignored, and missing ones leave their fields null. A
        /// repeated element overwrites the earlier value. InnerXml is used, so any markup inside an
        /// element is kept as text.
        /// </summary>
        internal ServiceMetadata(XmlNode serviceXmlNode)
        {
            foreach (XmlNode childNode in serviceXmlNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "name":
                        this.name = childNode.InnerXml;
                        break;

                    case "serviceInterface":
                        this.serviceInterface = childNode.InnerXml;
                        break;

                    case "type":
                        this.serviceType = childNode.InnerXml;
                        break;

                    case "url":
                        this.url = childNode.InnerXml;
                        // The Uri is built as soon as the url element is read, so a relative or
                        // malformed URL makes the constructor throw UriFormatException.
                        this.uri = new Uri(this.url);
                        break;

                    case "version":
                        this.version = childNode.InnerXml;
                        break;
                }
            }
        }

        #endregion Constructor

        #region Public Properties

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string ServiceInterface
        {
            get
            {
                return this.serviceInterface;
            }
        }

        public string ServiceType
        {
            get
            {
                return serviceType;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Only name and url appear, and a null field prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<ServiceMetadata: name={0}, url={1}>", this.name, this.url);
        }

        #endregion Public Methods

        #region Public Readonly Properties

        public string Url
        {
            get
            {
                return this.url;
            }
        }

        public Uri Uri
        {
            get
            {
                return this.uri;
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
        }

        #endregion Public Readonly Properties
    }
}
