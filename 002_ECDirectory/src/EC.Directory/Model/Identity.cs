/*
 * Base for identity nodes that adds read and write access flags, parsed from an Access element in
 * the node's XML.
 */
using System;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
	public abstract class Identity : Base
	{
		/// <summary>
		/// Creates an identity with a null name and display name.
		/// </summary>
		internal Identity( Base parent, eNodeType nodeType )
			: base( null, null, parent, nodeType )
		{
		}

		/// <summary>
		/// Access text "R" or "W" sets one flag, and "RW" or "WR" sets both; any other value leaves
		/// both false. Any parse error, such as an Access element with no text, is rethrown as
		/// SDSException with XMLParse.
		/// </summary>
		internal Identity( String xmlStr, Base parent, eNodeType nodeType )
			: base( xmlStr, parent, nodeType )
		{
		    try
		    {
		        XmlNodeList nodes = m_XML.LastChild.ChildNodes;
		        foreach ( XmlNode node in nodes )
		        {
		            switch ( node.Name )
		            {
		                case "Access":
		                    switch ( node.FirstChild.Value )
		                    {
		                        case "R": m_fReadAccess = true; break;
		                        case "W": m_fWriteAccess = true; break;
		                        case "RW":
		                        case "WR": m_fReadAccess = m_fWriteAccess = true; break;
		                    }
		                    break;
		            }
		        }
		    }
		    catch ( Exception ex )
		    {
		        throw new SDSException( eErrorCode.XMLParse, ex );
		    }
		}
		
		public bool ReadAccess  { get { return m_fReadAccess; } set { m_fReadAccess = value; } }
		public bool WriteAccess { get { return m_fWriteAccess; } set { m_fWriteAccess = value; } }

		#region Private Data Members
		private bool m_fReadAccess;
		private bool m_fWriteAccess;
		#endregion Private Data Members
		
	}
}
