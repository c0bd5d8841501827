/*
 * Represents a cube leaf read from XML, taking its server and schema names from the optional
 * Server and Schema elements.
 */
using System;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
	public class OMCube : OMBase
	{
		internal OMCube( String xmlStr, Base parent ) : base( xmlStr, parent, eNodeType.Leaf, "Cube" )
		{
			String fieldName = null;
			try
			{
				XmlNodeList nodes = m_XML.LastChild.ChildNodes;
				foreach ( XmlNode node in nodes )
				{
					// Recorded before each switch, so a parse error reports which element was
					// being read, together with the input XML.
					fieldName = node.Name;
					switch ( node.Name )
					{
						case "Server": if ( node.FirstChild != null ) ServerName = node.FirstChild.Value; break;
						case "Schema": if ( node.FirstChild != null ) SchemaName = node.FirstChild.Value; break;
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

			// The XML is released once its fields have been copied out.
			m_XML = null;
		}

		public String ServerName { get; private set; }
		public String SchemaName { get; private set; }
	}
}
