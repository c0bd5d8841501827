/*
 * Holds the comment summary for one object, read from an XML element. The constructor scans every
 * descendant once, storing each link under its name and copying the count, object id, type id and
 * latest comment date into fields. GetLinkElement and the properties then only read that state.
 * The latest comment date is kept as unescaped text, not parsed into a date.
 */
#region Using directives

using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class CommentSummaryInfoElement
	{
		#region Private Data Members

		private Dictionary<string, RESTLinkElement> linkElements;
		private string mostRecentCommentDate;
		private long numberOfComments;
		private string objectId;
		private long objectTypeId;

		#endregion Private Data Members

		#region Constructor

		internal CommentSummaryInfoElement(XElement commentSummaryInfoElementXmlElement)
		{
			linkElements = new Dictionary<string, RESTLinkElement>();
			foreach (XElement xmlElement in commentSummaryInfoElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "link":
						RESTLinkElement restLinkElement = new RESTLinkElement(xmlElement);
						// Dictionary.Add throws ArgumentException if two links share a name, so
						// each link name must be unique within the element.
						linkElements.Add(restLinkElement.Name, restLinkElement);
						break;
					case "mostRecentCommentDate":
						mostRecentCommentDate = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "numberOfComments":
						// Parsed with the invariant culture: "12" gives 12, while text that is not
						// a whole number in long range throws.
						numberOfComments = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "objectId":
						objectId = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "objectTypeId":
						objectTypeId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
				}
			}
		}

		#endregion Constructor

		/// <summary>
		/// Returns null when no link of that name was read, so callers must check the result before
		/// using it. The lookup uses the default string comparer and is case-sensitive.
		/// </summary>
		public RESTLinkElement GetLinkElement(string name)
		{
			if (!linkElements.ContainsKey(name))
			{
				return null;
			}
			return linkElements[name];
		}

		public string MostRecentCommentDate
		{
			get { return mostRecentCommentDate; }
		}

		public long NumberOfComments
		{
			get { return numberOfComments; }
		}

		public string ObjectId
		{
			get { return objectId; }
		}

		public long ObjectTypeId
		{
			get { return objectTypeId; }
		}

		#region Overridden Methods

		public override string ToString()
		{
			// Links are not included in this text.
			StringBuilder description = new StringBuilder("<CommentSummaryInfoElement: ");
			description.AppendFormat("mostRecentCommentDate={0}, numberOfComments={1}, ",
			                         mostRecentCommentDate, numberOfComments);
			description.AppendFormat("objectTypeId={0}, objectId={1}>",
			                         objectTypeId, objectId);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
