/*
 * Plain data holder describing which values a parameter may take. It validates nothing: setting a
 * range, step or length here does not check it against the other values.
 */
using System.Collections.Generic;

namespace GARRETRA.Shared.Parameters
{
    /// <summary>What values a parameter takes: a list to pick from, a range and step, string lengths, a variable type.</summary>
    public class Constraints
    {
        public enum VariableNameType
        {
            /// <summary>
            /// NotSet is the first member, so a new Constraints has VarType NotSet until one is
            /// assigned.
            /// </summary>
            NotSet,
            Character,
            Numeric,
            Date,
            Time,
            Currency,
            Georef
        }

        /// <summary>
        /// The list is created once per instance, and callers fill it through PickList, which has
        /// no setter.
        /// </summary>
        private readonly List<object> _pickList = new List<object>();

        public bool HasList { get; set; }
        public bool MultiSelectList { get; set; }
        public List<object> PickList { get { return _pickList; } }
        public string Seperator { get; set; }
        public int IntegerIncrement { get; set; }
        public int IntegerRangeMin { get; set; }
        public int IntegerRangeMax { get; set; }
        public double NumericIncrement { get; set; }
        public double NumericRangeMin { get; set; }
        public double NumericRangeMax { get; set; }
        public int StringLengthMin { get; set; }
        public int StringLengthMax { get; set; }
        public VariableNameType VarType { get; set; }
    }
}
