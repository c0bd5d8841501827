/*
 * Represents a library leaf read from XML, whose Libref comes from the text of the Libref element.
 */
using System;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
	public class OMLibrary : OMBase
	{
		internal OMLibrary( String xmlStr, Base parent ) : base( xmlStr, parent, eNodeType.Leaf, "Library" )
		{
			String fieldName = null;
			try
			{
				XmlNodeList nodes = m_XML.LastChild.ChildNodes;
				foreach ( XmlNode node in nodes )
				{
					fieldName = node.Name;
					switch ( node.Name )
					{
						// A Libref element without text has no FirstChild. The resulting exception
						// is wrapped as XMLParse with fieldName "Libref".
						case "Libref": Libref = node.FirstChild.Value; break;
					}
				}
			}
			catch ( Exception ex )
			{
				SDSException sdsEx = new SDSException( eErrorCode.XMLParse, ex );
				sdsEx.Data[ "xmlStr" ] = xmlStr;
				sdsEx.Data[ "fieldName" ] = fieldName;
				throw sdsEx;
			}

			m_XML = null;
		}
		
		public String Libref { get; private set; }
	}
}
