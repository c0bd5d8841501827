namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Xml;
    using System.Xml.Linq;

    using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;


    /// <summary>
    /// This class converts the raw response from the type service to a .NET or strongly typed object
    /// </summary>
    public static class RESTObjectTypeServiceProxy
    {
        /// <summary>
        /// This methods specifically handles the REST response from the call to Type Service GET to retrive types metadata. 
        /// </summary>
        /// <param name="objectTypeIdentifierServiceUri">type Service Uri.</param>
        /// <returns>Dictionary of ObjectType objects with Name</returns>
        public static Dictionary<string, ObjectType> RetrieveObjectTypes(Uri objectTypeIdentifierServiceUri)
        {
            Dictionary<string, ObjectType> objectTypeList = new Dictionary<string, ObjectType>();

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                objectTypeIdentifierServiceUri,
                WebRequestMethod.GET,
                null,
                "application/xml",
                null))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "type")
                            {
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a ObjectType instance and update the list
                                ObjectType objectType = new ObjectType(xElement);
                                objectTypeList.Add(objectType.Name, objectType);
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            return objectTypeList;
        }
    }
}
