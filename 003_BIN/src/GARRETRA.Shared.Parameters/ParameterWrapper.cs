using System;
using System.Globalization;

namespace GARRETRA.Shared.Parameters
{
    /// <summary>
    /// A parameter (prompt): its name, label, type, default and current value, and constraints.
    /// Values are held typed (int, double, DateTime, string); a string given as a value is read
    /// by the parameter's type (invariant culture: dates yyyy-MM-dd, times HH:mm:ss).
    /// </summary>
    public class ParameterWrapper
    {
        private readonly string _name;
        private readonly Types _type;
        private readonly Constraints _constraints = new Constraints();
        private object _defaultValue;
        private object _value;

        public ParameterWrapper(string name, Types type)
        {
            _name = name;
            _type = type;
        }

        /// <summary>
        /// The parameter of a prompt group: its first prompt (searching subgroups when the group has
        /// none of its own), a string parameter with the prompt's default; the group's name when it has no prompt.
        /// </summary>
        public ParameterWrapper(com.garretra.prompts.groups.PromptGroup group)
        {
            // A group parameter is always a String. It is named and labelled after the first
            // prompt found, or after the group itself when none is found.
            com.garretra.prompts.definitions.PromptDefinition prompt = FirstPrompt(group);
            _type = Types.String;
            _name = prompt == null ? group.getName() : prompt.getName();
            Label = _name;
            Description = string.Empty;
            if (prompt != null)
            {
                // The default is stored as invariant text without going through ToTyped, which
                // matches the String type set above.
                _defaultValue = Convert.ToString(prompt.getDefaultValue(), CultureInfo.InvariantCulture);
            }
        }

        private static com.garretra.prompts.definitions.PromptDefinition FirstPrompt(com.garretra.prompts.groups.PromptGroup group)
        {
            // Depth-first search: the group's own prompts come before any subgroup, and subgroups
            // are searched in order. Null is returned only when no prompt exists at any depth.
            if (group.getPromptDefinitions().Count > 0)
            {
                return group.getPromptDefinitions()[0];
            }
            foreach (com.garretra.prompts.groups.PromptGroup sub in group.getPromptGroups())
            {
                com.garretra.prompts.definitions.PromptDefinition found = FirstPrompt(sub);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public string Name { get { return _name; } }
        public Types Type { get { return _type; } }
        public string Label { get; set; }
        public string Description { get; set; }
        public bool IsRequired { get; set; }
        public bool IsHidden { get; set; }
        public Constraints Constraints { get { return _constraints; } }

        /// <summary>The default value in its text form (see <see cref="Format"/>); an empty string when the parameter has none.</summary>
        public object DefaultValue
        {
            // The getter gives text and the setter parses text back, so a default survives a
            // read-and-write round trip. A non-string value is stored as given and must already be
            // a DateTime for the date and time types, or Format throws when it is read.
            get { return Format(_defaultValue); }
            set { _defaultValue = ToTyped(value); }
        }

        public object Value
        {
            get { return _value; }
            set { _value = ToTyped(value); }
        }

        public string GetValueAsString()
        {
            return Format(_value);
        }

        /// <summary>The text form of a value of this parameter's type.</summary>
        private string Format(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            switch (_type)
            {
                case Types.Date:
                    return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case Types.DateTime:
                    return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case Types.Time:
                    return ((DateTime)value).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case Types.Numeric:
                    // The "R" format keeps enough digits that parsing the text gives back the same
                    // double. For example, 0.1 is written as "0.1".
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private object ToTyped(object value)
        {
            string s = value as string;
            if (s == null)
            {
                return value;
            }
            // An empty string clears every non-string type to null, but a String parameter keeps
            // the empty string as its value.
            if (s.Length == 0 && _type != Types.String)
            {
                return null;
            }
            switch (_type)
            {
                case Types.Integer:
                    // The Integer style allows a sign and surrounding white space. Text out of int
                    // range, such as "3000000000", throws OverflowException. The Float style takes
                    // a decimal point and an exponent but not group separators, so "1,000" throws.
                    return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
                case Types.Numeric:
                    return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                case Types.Date:
                    // Exact formats only: a date with one-digit month or day is rejected. A Time
                    // value gets the current day as its date part, and only HH:mm:ss is written
                    // back.
                    return DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                case Types.DateTime:
                    return DateTime.ParseExact(s, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case Types.Time:
                    return DateTime.ParseExact(s, "HH:mm:ss", CultureInfo.InvariantCulture);
                default:
                    return s;
            }
        }
    }
}
