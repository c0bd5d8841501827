/*
 * Turns an alert XML element from a REST response into a read-only alert description. The
 * constructor walks every descendant element at any depth and fills a field for each local name it
 * knows, skipping all others. Callers then read the parsed values through getters, a copied
 * conditions array and a link lookup by name, and ToString renders them for diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
    public class AlertElement
    {
        private long alertId;
        private ConditionExpression[] conditions;
        private AlertDeliveryTypes deliveryType;
        private string eventName;
        /// <summary>
        /// Keyed by each link's own Name, so two links with the same name make the constructor
        /// throw at Add.
        /// </summary>
        private Dictionary<String, RESTLinkElement> linkElements;
        private string name;

        /// <summary>
        /// Every known field is read from the first text node of its element, so an empty known
        /// element such as &lt;name/&gt; has a null FirstNode and throws NullReferenceException.
        /// </summary>
        internal AlertElement(XElement alertElementXmlElement)
        {
            linkElements = new Dictionary<String, RESTLinkElement>();

            // Kept as the result when the XML has no deliveryType element.
            deliveryType = AlertDeliveryTypes.UserPreference;

            foreach (var childElement in alertElementXmlElement.Descendants())
            {
                switch (childElement.Name.LocalName)
                {
                    case "conditions":
                        // Only descendants named "condition" are kept, so an empty conditions
                        // element yields an empty array, while a missing one leaves conditions
                        // null.
                        var tempConditionsList = new List<ConditionExpression>();
                        foreach (var conditionsChildElement in childElement.Descendants())
                        {
                            if (conditionsChildElement.Name.LocalName.Equals("condition"))
                            {
                                tempConditionsList.Add(new ConditionExpression(conditionsChildElement));
                            }
                        }
                        conditions = tempConditionsList.ToArray();
                        break;
                    case "deliveryType":
                        // Enum.Parse is case-sensitive here and throws ArgumentException when the
                        // text names no AlertDeliveryTypes member.
                        deliveryType =
                            (AlertDeliveryTypes)
                            Enum.Parse(typeof (AlertDeliveryTypes), (childElement.FirstNode).ToString());
                        break;
                    case "eventName":
                        eventName = childElement.FirstNode.ToString();
                        break;
                    case "id":
                        // Parsed with the invariant culture, so "42" gives 42, and text with
                        // separators or letters throws FormatException.
                        alertId = long.Parse(childElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
                        break;
                    case "link":
                        var link = new RESTLinkElement(childElement);
                        linkElements.Add(link.Name, link);
                        break;
                    case "name":
                        name = childElement.FirstNode.ToString();
                        break;
                }
            }
        }

        public long AlertId
        {
            get { return alertId; }
        }

        public AlertDeliveryTypes DeliveryType
        {
            get { return deliveryType; }
        }

        public string EventName
        {
            get { return eventName; }
        }

        /// <summary>
        /// Returns a shallow copy, so callers can't swap entries in the stored array; null means no
        /// conditions element was parsed.
        /// </summary>
        public ConditionExpression[] GetConditions()
        {
            if (conditions != null)
            {
                return (ConditionExpression[]) conditions.Clone();
            }
            return null;
        }

        /// <summary>
        /// An unknown name gives null instead of throwing; a null name still throws
        /// ArgumentNullException from ContainsKey.
        /// </summary>
        public RESTLinkElement GetLinkElement(string linkElementName)
        {
            if (!linkElements.ContainsKey(linkElementName))
            {
                return null;
            }
            return linkElements[linkElementName];
        }

        public string Name
        {
            get { return name; }
        }

        public override string ToString()
        {
            // Stays null until the first condition is written, so no comma comes before it; two
            // conditions render as "{ a, b }".
            string separator = null;
            var stringBuilder = new StringBuilder("<AlertElement: ");
            stringBuilder.AppendFormat("id={0}, name={1}, eventName={2}, ", alertId, name, eventName);
            stringBuilder.AppendFormat("deliveryType={0}", deliveryType);
            if (conditions != null)
            {
                stringBuilder.Append(", conditions={ ");
                foreach (var element in conditions)
                {
                    if (separator == null)
                    {
                        separator = ", ";
                    }
                    else
                    {
                        stringBuilder.Append(separator);
                    }
                    stringBuilder.Append(element.ToString());
                }
                stringBuilder.Append(" }");
            }
            stringBuilder.Append(">");
            return stringBuilder.ToString();
        }
    }
}
