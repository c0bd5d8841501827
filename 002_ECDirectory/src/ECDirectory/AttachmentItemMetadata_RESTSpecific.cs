using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using GARRETRA.EC.Utilities;


namespace GARRETRA.EC.Directory
{
  /// <summary>
  /// Stores the metadata values for a GARRETRA Comment Service attachment item. The current implementation
  /// contains the ServicesBase metadata values (name, id, description, and docType) for an attachment 
  /// item associated with a comment returned from the REST API.<br />
  /// 
  /// </summary>
  /// <remarks>
  /// <par>
  /// In the current REST API, only the metadata for an attachment can be retrieved without
  /// explicitly downloading the attachment. as its own direct stream of data.The SOMSAS API attachment model
  /// includes the actual binary stream of data contained by the attachment.
  /// </par>
  /// 
  /// <par>
  /// An attachment item is not created or updated directly; rather, attachments are added or
  /// updated through <c>CommentElement</c> instances that contain the metadata for an attachment
  /// in its attachmentItemsMetadata collection ([see CommentElement's "AttachmentItemsMetadata" property]).
  /// </par>
  /// </remarks>
  public class AttachmentItemMetadata
  {
    private long           attachmentId;
    private string         description,
                           documentName,
                           documentType;
    private Dictionary<string, RESTLinkElement>   linkElements;


    internal AttachmentItemMetadata(XmlNode attachmentItemXmlNode)
    {
      this.linkElements    = new System.Collections.Generic.Dictionary<string, RESTLinkElement>();
      
      foreach (XmlNode attachmentItemElement in attachmentItemXmlNode.ChildNodes)
      {
        switch (attachmentItemElement.Name)
        {
          case "description":
            this.description = Util.UnescapeXML(attachmentItemElement.InnerXml);
            break;
          
          case "docType":
            this.documentType = Util.UnescapeXML(attachmentItemElement.InnerXml);
            break;
            
          case "id":
            this.attachmentId = Int64.Parse(attachmentItemElement.InnerXml, CultureInfo.InvariantCulture);
            break;
          
          case "link":
            RESTLinkElement linkElement = new RESTLinkElement(attachmentItemElement.Attributes);
            this.linkElements.Add(linkElement.Name, linkElement);
          break;
          
          case "name":
            this.documentName = Util.UnescapeXML(attachmentItemElement.InnerXml);
            break;
        }
      }
    }


    /// <summary>
    /// Retrieves the identifier of an attachment item. These identifiers are defined by comment service.
    /// </summary>
    /// <value>An <c>long</c> that represents the attachment item's unique identifier that's defined by Web Infrastructure Platform.</value>
    public long AttachmentId
    {
      get
      {
        return this.attachmentId;
      }
    }


    /// <summary>
    /// Retrieves the description of an attachment item.
    /// </summary>
    /// <value>An <c>string</c> that represents the attachment item's description.</value>
    public string Description
    {
      get
      {
        return this.description;
      }
    }


    /// <summary>
    /// Retrieves the document name of an attachment item.
    /// </summary>
    /// <value>An <c>string</c> that represents the attachment item's document name.</value>
    public string DocumentName
    {
      get
      {
        return this.documentName;
      }
    }


    /// <summary>
    /// Retrieves the document type of an attachment item.
    /// </summary>
    /// <value>An <c>string</c> that represents the document type of an attachment item.</value>
    public string DocumentType
    {
      get
      {
        return this.documentType;
      }
    }
    
    
    public RESTLinkElement GetLinkElement(string name)
    {
      return (this.linkElements.ContainsKey(name) ? this.linkElements[name] : null);
    }


		///////////////////////////////////////////////////////////////////////////////
    // Standard .NET class methods
    ///////////////////////////////////////////////////////////////////////////////

    public override string ToString()
    {
      StringBuilder description = new StringBuilder("<AttachmentItemMetadata: ");

      description.AppendFormat("id={0}, documentName={1}, documentType={2}, ", this.attachmentId, this.documentName, this.documentType);
      description.AppendFormat("description={0}>", this.description);
      
      return description.ToString();
    }
  } // End of AttachmentItemMetadata class.
}
