/*
 * Holds the name and named links of an application read from an XML node, and fetches the
 * application's settings on demand through the REST service API.
 */
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;


namespace GARRETRA.EC.Directory
{
  /// <summary>
  /// In the REST API, the application element is a representation of a Comment Service application.
  /// </summary>
  public class ApplicationElement
  {
    private Dictionary<string, RESTLinkElement> linkElements;
    private string                              name;


    internal ApplicationElement(XmlNode applicationElementXmlNode)
    {
      this.linkElements   = new System.Collections.Generic.Dictionary<string, RESTLinkElement>();

      foreach (XmlNode applicationElement in applicationElementXmlNode.ChildNodes)
      {
        switch (applicationElement.Name)
        {
          case "link":
            RESTLinkElement linkElement = new RESTLinkElement(applicationElement.Attributes);
            // Adding a second link with a name already present throws, so link names must be
            // unique within the node.
            this.linkElements.Add(linkElement.Name, linkElement);
            break;

          case "name":
            this.name = applicationElement.InnerXml;
            break;
        }
      }
    }


    public RESTLinkElement GetLinkElement(string name)
    {
      // Returns null for an unknown link name instead of throwing.
      return (this.linkElements.ContainsKey(name) ? this.linkElements[name] : null);
    }


    public Dictionary<string, string> GetSettings()
    {
      // Settings are fetched on every call by passing this instance to
      // RetrieveApplicationSettings; this class keeps no copy of them.
      return RESTCommentServiceAPI.RetrieveApplicationSettings(this);
    }


    public string Name
    {
      get
      {
        return this.name;
      }
    }


		///////////////////////////////////////////////////////////////////////////////
    // Standard .NET class methods
    ///////////////////////////////////////////////////////////////////////////////

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "<ApplicationElement: name={0}>", this.name);
    }
  } // End of ApplicationElement class.
}
