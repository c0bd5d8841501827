/*
 * Builds a read-only view of an alert from an XML node whose child elements each set one field:
 * conditions, delivery type, event name, id, links and name. The constructor is the only place
 * these fields are set, and the getters return them. GetConditions hands out a shallow copy of the
 * array, and GetLinkElement looks links up by name. Child elements with other names are ignored. A
 * missing child leaves its field at the type's default, except delivery type, which starts as
 * Mail.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using GARRETRA.EC.Utilities.WIPRestServices;


namespace GARRETRA.EC.Directory
{
  public class AlertElement
  {
    private Dictionary<string, RESTLinkElement>   linkElements;
    private ConditionExpression[]                 conditions;
    private long                                  alertId;
    private string                                eventName,
                                                  name;
    private AlertDeliveryTypes                    deliveryType;


    internal AlertElement(XmlNode alertElementXmlNode)
    {
      this.linkElements    = new System.Collections.Generic.Dictionary<string, RESTLinkElement>();
      // Preset so that an alert whose XML has no deliveryType child still reports Mail.
      this.deliveryType    = AlertDeliveryTypes.Mail;
      
      foreach (XmlNode alertElement in alertElementXmlNode.ChildNodes)
      {
        switch (alertElement.Name)
        {
          case "conditions":
            // The array is sized by every child node of conditions, not only element nodes, and
            // each one becomes a ConditionExpression; three children give an array of length 3,
            // indexes 0 to 2.
            int conditionCount = alertElement.ChildNodes.Count;
            this.conditions = new ConditionExpression[conditionCount];
            
            for (int i=0; i<conditionCount; i++)
            {
              this.conditions[i] = new ConditionExpression(alertElement.ChildNodes[i]);
            }
            
            break;
            
          case "deliveryType":
            // Enum.Parse is case-sensitive here and throws if the text names no AlertDeliveryTypes
            // member.
            this.deliveryType = (AlertDeliveryTypes)Enum.Parse(typeof(AlertDeliveryTypes), alertElement.InnerXml);
            break;

          case "eventName":
            this.eventName = alertElement.InnerXml;
            break;
            
          case "id":
            // Parsed with the invariant culture; non-numeric text or a value beyond the long range
            // throws.
            this.alertId = Int64.Parse(alertElement.InnerXml, CultureInfo.InvariantCulture);
            break;

          case "link":
            RESTLinkElement linkElement = new RESTLinkElement(alertElement.Attributes);
            // Dictionary.Add throws on a second link with the same name, so each link name must
            // appear once per alert.
            this.linkElements.Add(linkElement.Name, linkElement);
            break;
            
          case "name":
            this.name = alertElement.InnerXml;
            break;
        }
      }
    }


    public long AlertId
    {
      get
      {
        return this.alertId;
      }
    }
    
    
    public AlertDeliveryTypes DeliveryType
    {
      get
      {
        return this.deliveryType;
      }
    }
    
    
    public string EventName
    {
      get
      {
        return this.eventName;
      }
    }
    
    
    public ConditionExpression[] GetConditions()
    {
      // Cloning gives a new array holding the same ConditionExpression references, so callers can
      // reorder or replace entries without changing this alert; null comes back when no conditions
      // node was read.
      return ((this.conditions != null) ? ((ConditionExpression[])this.conditions.Clone()) : (null));
    }


    public RESTLinkElement GetLinkElement(string linkElementName)
    {
      // An unknown link name gives null rather than throwing.
      return (this.linkElements.ContainsKey(linkElementName) ? this.linkElements[linkElementName] : null);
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
      // The delimiter stays null until the first condition is written, so commas fall only between
      // conditions: two conditions give "{ a, b }".
      string              alertDelimiter  = null;
      StringBuilder       description     = new StringBuilder("<AlertElement: ");

      description.AppendFormat("id={0}, name={1}, eventName={2}, ", this.alertId, this.name, this.eventName);
      description.AppendFormat("deliveryType={0}", this.deliveryType);
      
      if (this.conditions != null)
      {
        description.Append(", conditions={ ");
        
        foreach (ConditionExpression condition in this.conditions)
        {
          if (alertDelimiter == null)
          {
            alertDelimiter = ", ";
          }
          else
          {
            description.Append(alertDelimiter);
          }
          
          description.Append(condition.ToString());
        }
        
        description.Append(" }");
      }
      
      description.Append(">");

      return description.ToString();
    }
  } // End of AlertElement class.
}
