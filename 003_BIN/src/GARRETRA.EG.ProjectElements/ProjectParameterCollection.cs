/*
 * Converts project parameters between ParameterWrapper objects and XML. Each parameter becomes a
 * Parameter element with attributes, a nested Constraints element, and Item children for the pick
 * list. Read appends to the list without clearing it, and Write appends to the given element. Both
 * use the same attribute names, so a written element reads back into equal settings, except that
 * pick list items come back as strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using GARRETRA.Shared.Parameters;
using GARRETRA.EG.ProjectElements.Utilities;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>The project parameters, kept in the project file's Parameters element.</summary>
    public class ProjectParameterCollection
    {
        /// <summary>
        /// ParametersCollection exposes this list itself, so callers add and remove parameters
        /// directly.
        /// </summary>
        private readonly List<ParameterWrapper> _parameters = new List<ParameterWrapper>();

        public IList<ParameterWrapper> ParametersCollection
        {
            get { return _parameters; }
        }

        internal void Read(XElement parameters)
        {
            foreach (XElement p in parameters.Elements("Parameter"))
            {
                // The name must match a Types member exactly: Enum.Parse is case-sensitive here
                // and throws ArgumentException on any other name.
                Types type = (Types)Enum.Parse(typeof(Types), XmlValues.Text(p, "Type", "String"));
                ParameterWrapper w = new ParameterWrapper(XmlValues.Text(p, "Name", string.Empty), type);
                w.Label = XmlValues.Text(p, "Label", string.Empty);
                w.Description = XmlValues.Text(p, "Description", string.Empty);
                w.IsRequired = XmlValues.Bool(p, "Required");
                w.IsHidden = XmlValues.Bool(p, "Hidden");
                w.DefaultValue = XmlValues.Text(p, "Default", string.Empty);
                // Constraints is optional; when it is absent, the parameter keeps the constraints
                // its wrapper was constructed with.
                XElement c = p.Element("Constraints");
                if (c != null)
                {
                    Constraints k = w.Constraints;
                    k.HasList = XmlValues.Bool(c, "HasList");
                    k.MultiSelectList = XmlValues.Bool(c, "MultiSelectList");
                    // The attribute is "Separator" while the property is Seperator; Write uses the
                    // same attribute name, so the value round-trips.
                    k.Seperator = XmlValues.Text(c, "Separator", string.Empty);
                    k.IntegerIncrement = XmlValues.Int(c, "IntegerIncrement");
                    k.IntegerRangeMin = XmlValues.Int(c, "IntegerRangeMin");
                    k.IntegerRangeMax = XmlValues.Int(c, "IntegerRangeMax");
                    k.NumericIncrement = XmlValues.Double(c, "NumericIncrement");
                    k.NumericRangeMin = XmlValues.Double(c, "NumericRangeMin");
                    k.NumericRangeMax = XmlValues.Double(c, "NumericRangeMax");
                    k.StringLengthMin = XmlValues.Int(c, "StringLengthMin");
                    k.StringLengthMax = XmlValues.Int(c, "StringLengthMax");
                    // As with Type, an unknown VarType name makes Enum.Parse throw and stops the
                    // whole Read.
                    k.VarType = (Constraints.VariableNameType)Enum.Parse(typeof(Constraints.VariableNameType), XmlValues.Text(c, "VarType", "NotSet"));
                    foreach (XElement item in c.Elements("Item"))
                    {
                        // Items are taken as their text, so a numeric pick list entry comes back
                        // as a string.
                        k.PickList.Add(item.Value);
                    }
                }
                // Appended, so reading the same element twice lists each parameter twice.
                _parameters.Add(w);
            }
        }

        internal void Write(XElement parameters)
        {
            foreach (ParameterWrapper w in _parameters)
            {
                Constraints k = w.Constraints;
                // A Constraints element is written for every parameter, even one that had none
                // when it was read.
                XElement c = new XElement("Constraints",
                    new XAttribute("HasList", XmlValues.Of(k.HasList)),
                    new XAttribute("MultiSelectList", XmlValues.Of(k.MultiSelectList)),
                    new XAttribute("Separator", k.Seperator ?? string.Empty),
                    new XAttribute("IntegerIncrement", XmlValues.Of(k.IntegerIncrement)),
                    new XAttribute("IntegerRangeMin", XmlValues.Of(k.IntegerRangeMin)),
                    new XAttribute("IntegerRangeMax", XmlValues.Of(k.IntegerRangeMax)),
                    new XAttribute("NumericIncrement", XmlValues.Of(k.NumericIncrement)),
                    new XAttribute("NumericRangeMin", XmlValues.Of(k.NumericRangeMin)),
                    new XAttribute("NumericRangeMax", XmlValues.Of(k.NumericRangeMax)),
                    new XAttribute("StringLengthMin", XmlValues.Of(k.StringLengthMin)),
                    new XAttribute("StringLengthMax", XmlValues.Of(k.StringLengthMax)),
                    new XAttribute("VarType", k.VarType.ToString()));
                foreach (object item in k.PickList)
                {
                    // Invariant culture, so 1.5 is written as "1.5" whatever the machine's culture
                    // is, and Read sees the same text.
                    c.Add(new XElement("Item", Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture)));
                }
                // Each parameter is added to parameters in list order, and Read restores that
                // order.
                parameters.Add(new XElement("Parameter",
                    new XAttribute("Name", w.Name),
                    new XAttribute("Type", w.Type.ToString()),
                    new XAttribute("Label", w.Label ?? string.Empty),
                    new XAttribute("Description", w.Description ?? string.Empty),
                    new XAttribute("Required", XmlValues.Of(w.IsRequired)),
                    new XAttribute("Hidden", XmlValues.Of(w.IsHidden)),
                    new XAttribute("Default", (string)w.DefaultValue),
                    c));
            }
        }
    }
}
