/*
 * Builds and reads a "Property" metadata object whose settings are kept as string attributes on
 * the base object. Its type is recorded as a "PropertyType" child object placed inside an
 * "OwningType" association. The constructors set the name, property name, default value and an "="
 * delimiter. The accessors read those attributes back with fallbacks, and GetQuotedPropertyString
 * joins them into "name=value" text with the value quoted.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Summary description for OMSProperty. 
    /// </summary>
   public class OMSProperty : OMSObject
   {

      /// <summary>
      /// This form reuses the name as the property name and fixes the type to "String" with SQL
      /// type "12".
      /// </summary>
      public OMSProperty(string name, string value)
      : base("Property")
      {
         AddAttribute("Name", name);
         AddAttribute("PropertyName", name);
         AddAttribute("DefaultValue", value);
         AddAttribute("Delimiter", "=");

         OMSObject objPropertyType = new OMSObject("PropertyType");
         objPropertyType.AddAttribute("Name", "String");
         objPropertyType.AddAttribute("SQLType", "12");

         OMSAssociation objAssociation = new OMSAssociation("OwningType");
         objAssociation.Objects.Add(objPropertyType);
         AddAssociation("OwningType", objAssociation);
      }

      public OMSProperty(string name, string propertyName, string propertyType, string value)
      : base("Property")
      {
         AddAttribute("Name", name);
         AddAttribute("PropertyName", propertyName);
         AddAttribute("DefaultValue", value);
         AddAttribute("Delimiter", "=");

         OMSObject objPropertyType = new OMSObject("PropertyType");
         objPropertyType.AddAttribute("Name", propertyType);

         string propertyTypeString;
         // Matching is case-sensitive and only on lowercase names, so "String" or any unknown type
         // falls to the default "12". For example, "integer" gives "4" and "boolean" gives "-7",
         // while the Name attribute keeps propertyType exactly as passed.
         switch (propertyType)
         {
            case "string":
               propertyTypeString = "12";
               break;
            case "integer":
               propertyTypeString = "4";
               break;
            case "boolean":
               propertyTypeString = "-7";
               break;
            default:
               propertyTypeString = "12";
               break;
         }

         objPropertyType.AddAttribute("SQLType", propertyTypeString);

         OMSAssociation objAssociation = new OMSAssociation("OwningType");
         objAssociation.Objects.Add(objPropertyType);
         AddAssociation("OwningType", objAssociation);
      }

      /// <summary>
      /// Used by the OMSObject class.
      /// </summary>
      /// <param name="node"></param>
      internal OMSProperty(XmlNode node)
      : base(node)
      {
      }

      public override string ToString()
      {
         // Returns null when the object has no DefaultValue attribute.
         return DefaultValue;
      }

      public string GetQuotedPropertyString(string quotingChar)
      {
          // Without a DefaultValue attribute the method returns null rather than an empty quoted
          // string.
          if(Attributes.ContainsKey("DefaultValue"))
          {
              string value = string.Format(CultureInfo.InvariantCulture,
                                           "{0}{1}{0}",
                                           quotingChar,
                                           DefaultValue);
              if (UseValueOnly)
              {
                  return value;
              }
              // For example, PropertyName "port", Delimiter "=", DefaultValue "80" and quotingChar
              // "'" give port='80'.
              return string.Format(CultureInfo.InvariantCulture,
                                           "{0}{1}{2}", PropertyName, Delimiter, value);
          }
         return null;
    }

   #region Accessors

      /// <summary>
      /// Indicates whether to generate the PropertyName and the delimiter(usually "=") which
      /// normally precedes the property value when creating the
      /// Embedded Cast string for the property. Useful for things like the object ID field
      /// in the Relational URL.
      /// </summary>
      public bool UseValueOnly
      {
          get
          {
              // Only the exact string "1" enables this; "true" or a missing attribute yields
              // false.
              return Attributes.ContainsKey("UseValueOnly") &&
                     (Attributes["UseValueOnly"] == "1");
          }
      }

    public string PropertyName
    {
        get
        {
            // An empty or missing PropertyName falls back to Name, so objects loaded from XML
            // without that attribute still get a label.
            return Attributes.ContainsKey("PropertyName") && !string.IsNullOrEmpty(Attributes["PropertyName"])
                            ? Attributes["PropertyName"]
                            : Name;
        }
    }

    public string DefaultValue
    {
        get
        {
            return Attributes.ContainsKey("DefaultValue")
                            ? Attributes["DefaultValue"]
                            : null;
        }
    }

    public string Delimiter
    {
        get
        {
            // Falls back to "=" for objects loaded from XML without a Delimiter attribute.
            return Attributes.ContainsKey("Delimiter")
                            ? Attributes["Delimiter"]
                            : "=";
        }
    }

    public string PropertyString
    {
        get
        {
            // An empty quoting string gives unquoted text, for example port=80.
            return GetQuotedPropertyString(string.Empty);
            }
        }

      #endregion Accessors

   }
}
