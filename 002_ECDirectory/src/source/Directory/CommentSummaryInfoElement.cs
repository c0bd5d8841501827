/*
 * Builds a read-only summary of an object's comments from one XML node by walking its child
 * elements once and copying each known element into a field, while link children are gathered into
 * a name-keyed table that GetLinkElement serves. Element names are matched exactly and unknown
 * children are ignored, so a missing element leaves its field at null or zero.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory
{
    public class CommentSummaryInfoElement
    {
        private readonly Dictionary<string, RESTLinkElement> linkElements;
        private readonly string mostRecentCommentDate;
        private readonly long numberOfComments;
        private readonly string objectId;
        private readonly long objectTypeId;

        internal CommentSummaryInfoElement(XmlNode commentSummaryInfoElementXmlNode)
        {
            linkElements = new Dictionary<string, RESTLinkElement>();

            foreach (XmlNode node in commentSummaryInfoElementXmlNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "link":
                        var link = new RESTLinkElement(node.Attributes);
                        // A second link with the same name makes Dictionary.Add throw
                        // ArgumentException, which aborts construction.
                        linkElements.Add(link.Name, link);
                        break;
                    case "mostRecentCommentDate":
                        mostRecentCommentDate = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "numberOfComments":
                        // Parsed with the invariant culture, so text such as "1,000" or letters
                        // throws FormatException; if the element repeats, the last one wins.
                        numberOfComments = long.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                    case "objectId":
                        objectId = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "objectTypeId":
                        objectTypeId = long.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        public RESTLinkElement GetLinkElement(string name)
        {
            // Returns null rather than throwing when no link has that name, though a null name
            // still throws ArgumentNullException from ContainsKey.
            return linkElements.ContainsKey(name) ? linkElements[name] : null;
        }

        #region Public properties

        /// <summary>
        ///     The date and time of the most recent comment.
        /// </summary>
        public string MostRecentCommentDate
        {
            get { return mostRecentCommentDate; }
        }

        /// <summary>
        ///     The number of comments for the object.
        /// </summary>
        public long NumberOfComments
        {
            get { return numberOfComments; }
        }

        /// <summary>
        ///     The object ID for which the comments belong.
        /// </summary>
        public string ObjectId
        {
            get { return objectId; }
        }

        /// <summary>
        ///     The object type ID for which the comments belong.
        /// </summary>
        public long ObjectTypeId
        {
            get { return objectTypeId; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("<CommentSummaryInfoElement: ");
            // AppendFormat writes null arguments as empty text, so a missing date or id prints as
            // nothing, and the links are left out.
            sb.AppendFormat("mostRecentCommentDate={0}, numberOfComments={1}, ", mostRecentCommentDate,
                            numberOfComments);
            sb.AppendFormat("objectTypeId={0}, objectId={1}>", objectTypeId, objectId);

            return sb.ToString();

        }

        #endregion
    }
}
