/*
 * Builds a read-only view of one attachment item from an XML element. The constructor scans the
 * element's descendants and keeps the description, docType, id and name text, and indexes link
 * elements by name. After that, the properties and GetLinkElement only read the stored values, and
 * ToString gives a one-line summary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
    // Item Attachment Metadata, including link elements    
    public class AttachmentItemMetadata
    {
        /// <summary>
        /// Stays 0 when no id element is present, and the string fields stay null when their
        /// element is absent.
        /// </summary>
        private long attachmentId;
        private string description;
        private string documentName;
        private string documentType;
        private Dictionary<String, RESTLinkElement> linkElements;

        internal AttachmentItemMetadata(XElement attachmentItemXmlElement)
        {
            linkElements = new Dictionary<String, RESTLinkElement>();

            // Descendants reaches nested elements at any depth and matches on local name
            // regardless of namespace, so a later matching element overwrites an earlier value.
            foreach (var childElement in attachmentItemXmlElement.Descendants())
            {
                switch (childElement.Name.LocalName)
                {
                    case "description":
                        // FirstNode.ToString returns the node's XML form, so escaped characters
                        // are undone afterwards, and an empty element gives an empty string.
                        description = childElement.FirstNode == null ? string.Empty : (childElement.FirstNode).ToString();
                        description = Util.UnescapeXML(description);
                        break;
                    case "docType":
                        documentType = childElement.FirstNode == null ? string.Empty : (childElement.FirstNode).ToString();
                        documentType = Util.UnescapeXML(documentType);
                        break;
                    case "id":
                        // There is no empty check here: an empty id element throws
                        // NullReferenceException, and non-numeric text throws FormatException.
                        attachmentId = long.Parse(childElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
                        break;
                    case "link":
                        var link = new RESTLinkElement(childElement);
                        // Dictionary.Add throws ArgumentException if two links share a name.
                        linkElements.Add(link.Name, link);
                        break;
                    case "name":
                        documentName = childElement.FirstNode == null ? string.Empty : (childElement.FirstNode).ToString();
                        documentName = Util.UnescapeXML(documentName);
                        break;
                }
            }
        }

        public long AttachmentId
        {
            get { return attachmentId; }
        }

        public string Description
        {
            get { return description; }
        }

        public string DocumentName
        {
            get { return documentName; }
        }

        public string DocumentType
        {
            get { return documentType; }
        }

        public RESTLinkElement GetLinkElement(string name)
        {
            // An unknown name gives null rather than throwing.
            if (!linkElements.ContainsKey(name))
            {
                return null;
            }
            return linkElements[name];
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder("<AttachmentItemMetadata: ");
            stringBuilder.AppendFormat("id={0}, documentName={1}, documentType={2}, ", attachmentId, documentName,
                                       documentType);
            stringBuilder.AppendFormat("description={0}>", description);
            return stringBuilder.ToString();
        }
    }
}
