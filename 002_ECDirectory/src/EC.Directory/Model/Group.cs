/*
 * Represents a group identity read from XML. It writes itself back as a GROUP XML document and
 * saves that document through the broker.
 */
using System;
using System.IO;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
	public class Group : Identity
	{
		internal Group( String xmlStr, Base parent )
			: base( xmlStr, parent, eNodeType.Leaf )
		{
			// The parsed XML is dropped once the base constructors have read it.
			m_XML = null;
		}
		
		public override String ToXML()
		{
		    StringWriter writerStr = new StringWriter();
	
		    XmlTextWriter textWriter = new XmlTextWriter( writerStr );
		    textWriter.WriteStartDocument();
		
		    textWriter.WriteStartElement( "GROUP" );
		    textWriter.WriteElementString( "Name", m_Name );
		    textWriter.WriteElementString( "ID", m_ID );
		    textWriter.WriteElementString( "Description", m_Description );
		    textWriter.WriteEndElement();
		
		    textWriter.WriteEndDocument();
		
		    return writerStr.ToString();
		}
		
		public override void Update()
		{
		    // The serialized XML is sent to the broker before the base class's Update runs.
		    m_Broker.PutObject( this.GetType(), ToXML() );
		    base.Update();
		}
	}
}
