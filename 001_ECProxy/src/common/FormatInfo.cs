/*
 * Describes named output formats and their catalog metadata: the GARRETRAFormat value parses and
 * prints text such as "DOLLAR12.2" as a name, width and decimal count, with -1 meaning
 * unspecified. GARRETRAFormatInfoBase holds one catalog entry's limits and category, derives
 * column types and display text from them, and writes or reads itself as XML attributes.
 * GARRETRAFormatInfoCollection keys entries by upper-case name, strips trailing width and decimal
 * text from lookup keys, and maps an empty base name to "F". It also keeps a lazily built
 * per-category index in step with every insert, replace, remove and clear.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GARRETRA.EC.Format
{
    /// <summary>
    /// Value type holding a format name plus width and decimals, where -1 in either number means
    /// the value was not given.
    /// </summary>
    [Serializable]
	public struct GARRETRAFormat
	{
        /// <summary>
        /// Blank name with both numbers unspecified; IsEmpty is true for it, so it equals every
        /// other format whose name is blank and whose width is zero or less.
        /// </summary>
        public static readonly GARRETRAFormat Empty = new GARRETRAFormat(String.Empty, -1, -1);
		
		public GARRETRAFormat(string name, int width, int decimals)
		{
            // Only -1 and above are accepted, so -1 remains the single marker for an unspecified
            // number.
            if (width < -1)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (decimals < -1)
            {
                throw new ArgumentOutOfRangeException("decimals");
            }

            if (name == null)
                name = String.Empty;

            if (name.Length > 0)
            {
                // Accepts an optional leading '$', then a letter or underscore, with any later
                // letters, digits or underscores, ending in a non-digit; a lone "$" also matches
                // because the rest is optional.
                Regex regExName = new Regex(@"^(?<name>\$?([_a-z]([_a-z0-9]*[_a-z])?)?)?$", RegexOptions.IgnoreCase);
                if (!regExName.IsMatch(name))
                {
                    throw new ArgumentException("Format names must start with an English letter (A, B, C, ..., Z) or underscore (_), subsequent characters can be letters, numeric digits (0, 1, ..., 9), or underscores, and the last character cannot be a numeric digit.", "name");
                }
                else if (name.Length > 32)
                {
                    throw new ArgumentException("Format names cannot be more than 32 characters long.", "name");
                }
            }

			_Name = name;
			_Width = width;
			_Decimal = decimals;
		}

		private string _Name;
		public string Name
		{
			get
			{
				return _Name;
			}
			// Null becomes the empty string; unlike the constructor, this setter applies no
			// pattern or length check, and the Width and Decimal setters accept any number.
			set
			{
				_Name = ((value != null) ? value : String.Empty);
			}
		}
		
		private int _Width;
		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}
		
		private int _Decimal;
		public int Decimal
		{
			get { return _Decimal; }
			set { _Decimal = value; }
		}
		
        [Browsable(false)]
        public bool IsEmpty
		{
			get
			{
                // Decimals are ignored: a blank name with width -1 and decimals 2 still counts as
                // empty.
                return String.IsNullOrEmpty(_Name) && _Width <= 0;
			}
		}

        public static GARRETRAFormat Parse(string s)
        {
            GARRETRAFormat result;
            if (!TryParse(s, out result))
            {
                throw new FormatException();
            }
            return result;
        }

        /// <summary>
        /// Returns true with Empty for a null or empty string; anything else must contain a '.' to
        /// match.
        /// </summary>
        public static bool TryParse(string s, out GARRETRAFormat result)
        {
            result = Empty;
            if (String.IsNullOrEmpty(s))
            {
                return true;
            }

            // The name group cannot end in a digit, so trailing digits fall to the width group:
            // "DOLLAR12.2" gives DOLLAR, 12, 2; "$CHAR20." gives $CHAR, 20, -1; "BEST12" has no
            // dot and fails.
            Regex regExFormat = new Regex(@"^(?<name>\$?([_a-z]([_a-z0-9]*[_a-z])?)?)?(?<width>\d*)\.(?<decimal>\d*)$", RegexOptions.IgnoreCase);
            Match match = regExFormat.Match(s);
            if (match.Success)
            {
                string name = match.Groups["name"].Value;
                string widthText = match.Groups["width"].Value;
                string decimalText = match.Groups["decimal"].Value;
                // An empty digit run becomes -1; a digit run too large for Int32 makes
                // Convert.ToInt32 throw OverflowException here, outside the try block.
                int width = String.IsNullOrEmpty(widthText) ? -1 : Convert.ToInt32(widthText, NumberFormatInfo.InvariantInfo);
                int decimals = String.IsNullOrEmpty(decimalText) ? -1 : Convert.ToInt32(decimalText, NumberFormatInfo.InvariantInfo);
                // The parsed numbers are never below zero, so in practice only a name longer than
                // 32 characters makes the constructor throw and turns the result into false.
                try
                {
                    result = new GARRETRAFormat(name, width, decimals);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                return true;
            }

            return false;
        }

		public override string ToString()
		{
			// Drops numbers of zero or less, so DOLLAR with -1 and -1 prints "DOLLAR." and parses
			// back to the same value.
			return Combine(Name, Width, Decimal);
		}
		

        public override bool Equals(object obj)
        {
            if (obj is GARRETRAFormat)
            {
                GARRETRAFormat compared = (GARRETRAFormat)obj;
                // Any two empty formats are equal even if their decimals differ, which keeps this
                // consistent with GetHashCode returning 0 for every empty value.
                if (compared.IsEmpty && this.IsEmpty)
                {
                    return true;
                }
                else if (compared.Width != this.Width || compared.Decimal != this.Decimal)
                {
                    return false;
                }
                else
                {
                    if (String.IsNullOrEmpty(compared.Name) && String.IsNullOrEmpty(this.Name))
                    {
                        return true;
                    }
                    else if (String.Compare(compared.Name, this.Name, true) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Serves as a hash function for <see cref="GARRETRA.EC.Format.GARRETRAFormat">GARRETRAFormat</see>.
        /// </summary>
        /// <remarks>
        /// <p>
        /// A hash function is used to quickly generate a number (a key) from a piece 
        /// of data. The key is then used as a basis for quickly comparing two pieces 
        /// of data: each key represents the original data from which it was generated. 
        /// For example, two objects that are equal must have the same key; if two objects 
        /// have different keys, they cannot be equal.
        /// </p>
        /// <p>
        /// If two objects return the same key, these objects may or may not be equal: 
        /// there can be more than one piece of data that can generate a key. You must 
        /// use the <c>Equals</c> method for the definitive comparison.
        /// </p>
        /// </remarks>
        /// <returns>
        /// A hash code for the current instance.
        /// </returns>
		public override int GetHashCode()
		{
			if (IsEmpty)
				return 0;
			// Culture-insensitive-case hash of the name plus width XOR decimals; for example width
			// 12 and decimals 2 add 12 ^ 2 = 14.
			return StringComparer.CurrentCultureIgnoreCase.GetHashCode(_Name ?? String.Empty) + (Width ^ Decimal);
		}

        /// <summary>
        /// Both operators box and go through Equals, so empty formats compare equal here as well.
        /// </summary>
        public static bool operator ==(GARRETRAFormat left, GARRETRAFormat right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(GARRETRAFormat left, GARRETRAFormat right)
        {
            return !(left == right);
        }

		/// <summary>
		/// Worked cases: ("DOLLAR", 12, 2) gives "DOLLAR12.2"; (" X ", 0, 3) gives "X.3"; ("", -1,
		/// 3) gives "" because a blank name with no width prints nothing, losing the decimals.
		/// </summary>
		private static string Combine(string formatOrInformatName, int width, int dec)
		{
			string w = (width > 0 ? width.ToString(NumberFormatInfo.InvariantInfo) : null);
			string d = (dec > 0 ? dec.ToString(NumberFormatInfo.InvariantInfo) : null);
            if (formatOrInformatName != null)
			{
				formatOrInformatName = formatOrInformatName.Trim();
			}
			if (String.IsNullOrEmpty(formatOrInformatName) && String.IsNullOrEmpty(w))
			{
				return String.Empty;
			}

			return String.Format("{0}{1}.{2}", formatOrInformatName, w, d);
		}
	}

	/// <summary>
	/// Catalog entry for one format or informat; values come either from the public constructor or,
	/// through the internal constructor, from ReadXml.
	/// </summary>
	public abstract class GARRETRAFormatInfoBase
	{
		private const string xmlName = "Name";
		private const string xmlMinWidth = "MinWidth";
		private const string xmlMaxWidth = "MaxWidth";
		private const string xmlDefaultWidth = "DefaultWidth";
		private const string xmlLeftJustify = "LeftJustify";
		private const string xmlMinDecimal = "MinDecimal";
		private const string xmlMaxDecimal = "MaxDecimal";
		private const string xmlDefaultDecimal = "DefaultDecimal";
		private const string xmlDefaultModifier = "DefaultModifier";
		private const string xmlCategory = "Category";
		private const string xmlExample = "Example";
		private const string xmlDescription = "Description";
		private const string xmlExcelFormat = "ExcelFormat";

        internal GARRETRAFormatInfoBase() { }

        protected GARRETRAFormatInfoBase(string name, FormatCategory category, int minWidth, int maxWidth, int defaultWidth,
            bool leftJustify, int minDecimal, int maxDecimal, int defaultDecimal, int defaultModifier,
            string example, string description, string excelFormat)
        {
            // The name is upper-cased so it matches the upper-cased keys the collection builds for
            // lookups; a null name makes ToUpper throw.
            _Name = name.ToUpper();
            _Category = category;
            _MinWidth = minWidth;
            _MaxWidth = maxWidth;
            _DefaultWidth = defaultWidth;
            _LeftJustify = leftJustify;
            _MinDecimal = minDecimal;
            _MaxDecimal = maxDecimal;
            _DefaultDecimal = defaultDecimal;
            _DefaultModifier = defaultModifier;
            _Example = ((example != null) ? example : String.Empty);
            _Description = ((description != null) ? description : String.Empty);
            _ExcelFormat = ((excelFormat != null) ? excelFormat : String.Empty);
        }

		private string _Name;
		public string Name
		{
			get { return _Name; }
		}
		
		private int _MinWidth;
		public int MinWidth
		{
			get { return _MinWidth; }
		}
		
		private int _MaxWidth;
		public int MaxWidth
		{
			get { return _MaxWidth; }
		}
		
		private int _DefaultWidth;
		public int DefaultWidth
		{
			get { return _DefaultWidth; }
		}
		
		private bool _LeftJustify;
        /// <summary>
        /// Indicates whether to left-justify the value before formatting.
        /// </summary>
		public bool LeftJustify
		{
			get { return _LeftJustify; }
		}
		
		private int _MinDecimal;
		public int MinDecimal
		{
			get { return _MinDecimal; }
		}
		
		private int _MaxDecimal;
		public int MaxDecimal
		{
			get { return _MaxDecimal; }
		}
		
		private int _DefaultDecimal;
		public int DefaultDecimal
		{
			get { return _DefaultDecimal; }
		}
		
		private int _DefaultModifier;
		public int DefaultModifier
		{
			get { return _DefaultModifier; }
		}

		private FormatCategory _Category;
		public FormatCategory Category
		{
			get { return _Category; }
		}
		
		/// <summary>
		/// A blank name is numeric; a name starting with '$' is character, or GeoRef for the
		/// "$GEOREF" prefix; otherwise the category decides and UserDefined or any unlisted
		/// category stays Unknown.
		/// </summary>
		public ColumnType ColumnType
		{
			get
			{
				ColumnType columnType = ColumnType.Unknown;
                if (string.IsNullOrEmpty(this.Name))
				{
					columnType = ColumnType.Numeric;
				}
				else if ((this.Name[0] == '$'))
				{
                    // Upper-cased again because names loaded by ReadXml are stored as read,
                    // without the constructor's upper-casing.
                    string name = this.Name.ToUpper();
					if ((name.StartsWith("$GEOREF")))
					{
						columnType = ColumnType.GeoRef;
					}
					else
					{
						columnType = ColumnType.Character;
					}
				}
				else
				{
					switch (this.Category)
					{
						case FormatCategory.Character:
							columnType = ColumnType.Character;
							break ;
						case FormatCategory.Currency:
							columnType = ColumnType.Currency;
							break ;
						case FormatCategory.Date:
						case FormatCategory.DateTime:
							columnType = ColumnType.Date;
							break ;
						case FormatCategory.NumBinary:
                            columnType = ColumnType.Numeric;
							break ;
						case FormatCategory.Numeric:
                            columnType = ColumnType.Numeric;
							break ;
						case FormatCategory.Time:
							columnType = ColumnType.Time;
							break ;
                        case FormatCategory.UserDefined:
                            columnType = ColumnType.Unknown;
                            break ;
					}
				}
				return columnType;
			}
        }

		public GARRETRAColumnType GARRETRAColumnType
		{
			get
			{
                // Collapses the finer column types: Character and GeoRef become character, and
                // every other value, including Date, Time and Unknown, becomes numeric.
                switch (this.ColumnType)
				{
                    case ColumnType.Character:
                    case ColumnType.GeoRef:
						return GARRETRAColumnType.Character;
					default:
						return GARRETRAColumnType.Numeric;
				}
			}
		}
		
		public bool WidthLTDecOK
		{
			// True only for the NumBinary category.
			get { return this.Category == FormatCategory.NumBinary; }
		}
		
		private string _Example = String.Empty;
		public string Example
		{
			get { return _Example; }
		}
		
		private string _Description = String.Empty;
		public string Description
		{
			get { return _Description; }
		}
		
		private string _ExcelFormat = String.Empty;
		public string ExcelFormat
		{
			get { return _ExcelFormat; }
		}

        public string DisplayName
        {
            get
            {
                // "F" is the entry the collection uses for a blank base name, so it is shown with
                // no name.
                if (_Name == "F")
                    return string.Empty;

                return _Name;
            }
        }

        public string DisplayNameWD
        {
            get
            {
                string w;
                // Builds a pattern label: DOLLAR with a nonzero width range and nonzero decimal
                // range gives "DOLLARw.d"; with both ranges zero it gives "DOLLAR.".
                if (this.MinWidth != 0 || this.MaxWidth != 0)
                    w = "w.";
                else
                    w = ".";

                string d;
                if (this.MinDecimal != 0 || this.MaxDecimal != 0)
                    d = "d";
                else
                    d = String.Empty;

                return String.Format("{0}{1}{2}", this.DisplayName, w, d);
            }
        }

        public override string ToString()
        {
            return this.DisplayNameWD;
        }


		internal void WriteXml(System.Xml.XmlWriter writer)
		{
			// The element name depends on the runtime type, so any subclass other than
			// GARRETRAFormatInfo, including GARRETRAInformatInfo, is written as
			// "GARRETRAInformat".
			string element = GetType() == typeof(GARRETRAFormatInfo) ? "GARRETRAFormat" : "GARRETRAInformat";
            writer.WriteStartElement(element);
            writer.WriteAttributeString(xmlName, _Name);
            // XmlConvert writes numbers and booleans in a culture-independent form that ReadXml
            // parses back with XmlConvert.
            writer.WriteAttributeString(xmlMinWidth, System.Xml.XmlConvert.ToString(_MinWidth));
            writer.WriteAttributeString(xmlMaxWidth, System.Xml.XmlConvert.ToString(_MaxWidth));
            writer.WriteAttributeString(xmlDefaultWidth, System.Xml.XmlConvert.ToString(_DefaultWidth));
            writer.WriteAttributeString(xmlLeftJustify, System.Xml.XmlConvert.ToString(_LeftJustify));
            writer.WriteAttributeString(xmlMinDecimal, System.Xml.XmlConvert.ToString(_MinDecimal));
            writer.WriteAttributeString(xmlMaxDecimal, System.Xml.XmlConvert.ToString(_MaxDecimal));
            writer.WriteAttributeString(xmlDefaultDecimal, System.Xml.XmlConvert.ToString(_DefaultDecimal));
            writer.WriteAttributeString(xmlDefaultModifier, System.Xml.XmlConvert.ToString(_DefaultModifier));
            writer.WriteAttributeString(xmlCategory, _Category.ToString());
            writer.WriteAttributeString(xmlExample, _Example);
            writer.WriteAttributeString(xmlDescription, _Description);
            writer.WriteAttributeString(xmlExcelFormat, _ExcelFormat);
            writer.WriteEndElement();
        }

		/// <summary>
		/// Reads only attributes of the element the reader is on and does not move the reader; the
		/// caller advances it.
		/// </summary>
		internal void ReadXml(System.Xml.XmlReader reader)
		{
            _Name = reader[xmlName];
            string tmp = reader[xmlMinWidth];
			// A missing attribute leaves the field at its current value, which for a freshly
			// created entry is zero, false or an empty string.
			if (tmp != null)
			{
                _MinWidth = System.Xml.XmlConvert.ToInt32(tmp);
			}
            tmp = reader[xmlMaxWidth];
            if (tmp != null)
            {
                _MaxWidth = System.Xml.XmlConvert.ToInt32(tmp);
            }
			tmp = reader[xmlDefaultWidth];
            if (tmp != null)
            {
                _DefaultWidth = System.Xml.XmlConvert.ToInt32(tmp);
            }
            tmp = reader[xmlLeftJustify];
            if (tmp != null)
            {
                _LeftJustify = System.Xml.XmlConvert.ToBoolean(tmp);
            }
            tmp = reader[xmlMinDecimal];
            if (tmp != null)
            {
                _MinDecimal = System.Xml.XmlConvert.ToInt32(tmp);
            }
            tmp = reader[xmlMaxDecimal];
            if (tmp != null)
            {
                _MaxDecimal = System.Xml.XmlConvert.ToInt32(tmp);
            }
            tmp = reader[xmlDefaultDecimal];
            if (tmp != null)
            {
                _DefaultDecimal = System.Xml.XmlConvert.ToInt32(tmp);
            }
            tmp = reader[xmlDefaultModifier];
            if (tmp != null)
            {
                _DefaultModifier = System.Xml.XmlConvert.ToInt32(tmp);
            }
            tmp = reader[xmlCategory];
            if (tmp != null)
            {
                // Case-insensitive parse of the name written by WriteXml; an unknown category name
                // makes Enum.Parse throw.
                _Category = (FormatCategory)Enum.Parse(typeof(FormatCategory), tmp, true);
            }
            tmp = reader[xmlExample];
            if (tmp != null)
            {
                _Example = tmp;
            }
            tmp = reader[xmlDescription];
            if (tmp != null)
            {
                _Description = tmp;
            }
            tmp = reader[xmlExcelFormat];
            if (tmp != null)
            {
                _ExcelFormat = tmp;
            }
		}
	}


    public class GARRETRAFormatInfo : GARRETRAFormatInfoBase
    {
        internal GARRETRAFormatInfo() { }

        public GARRETRAFormatInfo(string name, FormatCategory category, int minWidth, int maxWidth, int defaultWidth,
            bool leftJustify, int minDecimal, int maxDecimal, int defaultDecimal, int defaultModifier,
            string example, string description, string excelFormat)
            : base(name, category, minWidth, maxWidth, defaultWidth, leftJustify, minDecimal, maxDecimal, defaultDecimal, defaultModifier, example, description, excelFormat) { }
    }

    public class GARRETRAInformatInfo : GARRETRAFormatInfoBase
    {
        internal GARRETRAInformatInfo() { }

        public GARRETRAInformatInfo(string name, FormatCategory category, int minWidth, int maxWidth, int defaultWidth,
            bool leftJustify, int minDecimal, int maxDecimal, int defaultDecimal, int defaultModifier,
            string example, string description, string excelFormat)
            : base(name, category, minWidth, maxWidth, defaultWidth, leftJustify, minDecimal, maxDecimal, defaultDecimal, defaultModifier, example, description, excelFormat) { }
    }

    /// <summary>
    /// Items are keyed by their Name, so two entries with the same name cannot both be added.
    /// </summary>
    public class GARRETRAFormatInfoCollection<T> : KeyedCollection<string, T> where T : GARRETRAFormatInfoBase
    {
        /// <summary>
        /// Category index built on the first ByCategory call; null means not built, and the
        /// overrides below only maintain it once it exists.
        /// </summary>
        private Dictionary<FormatCategory, GARRETRAFormatInfoCollection<T>> _ByCategory;

        protected override string GetKeyForItem(T item)
        {
            return item.Name;
        }

        public new T this[string key]
        {
            get
            {
                if (key != null)
                {
                    // Lookup keys are reduced to their base name and upper-cased: "dollar12.2"
                    // finds "DOLLAR", and "12.2" reduces to "" and so finds "F"; a null key is
                    // passed to the base indexer unchanged, and a missing key throws there.
                    key = GetBaseName(key).ToUpper();
                    if (string.IsNullOrEmpty(key))
                        key = "F";
                }

                return base[key];
            }
        }

        public T this[GARRETRAFormat format]
        {
            get
            {
                return this[format.Name];
            }
        }

        public new bool Contains(string key)
        {
            if (key != null)
            {
                key = GetBaseName(key).ToUpper();
                if (string.IsNullOrEmpty(key))
                    key = "F";
            }

            return base.Contains(key);
        }

        public bool Contains(GARRETRAFormat formatOrInformat)
        {
            // Uses the equality operator, so any empty format, not only Empty itself, returns
            // false here.
            if (formatOrInformat == GARRETRAFormat.Empty)
                return false;

            return Contains(formatOrInformat.Name);
        }

        /// <summary>
        /// Returns a stored sub-collection, so later inserts, replacements and removals on this
        /// collection show up in it; adding to the returned sub-collection does not touch this one.
        /// </summary>
        public GARRETRAFormatInfoCollection<T> ByCategory(FormatCategory category)
        {
            if (_ByCategory == null)
            {
                // Create the category lookup collection.
                _ByCategory = new Dictionary<FormatCategory, GARRETRAFormatInfoCollection<T>>(12);

                // Populate the collection with the format information based on its category.
                foreach (T formatInfo in this)
                {
                    GARRETRAFormatInfoCollection<T> categoryCollection;
                    if (_ByCategory.ContainsKey(formatInfo.Category))
                    {
                        categoryCollection = _ByCategory[formatInfo.Category];
                    }
                    else
                    {
                        categoryCollection = new GARRETRAFormatInfoCollection<T>();
                        _ByCategory.Add(formatInfo.Category, categoryCollection);
                    }
                    // The sub-collections have no index of their own, so these Add calls do not
                    // recurse into ByCategory.
                    categoryCollection.Add(formatInfo);
                }
            }
            if (!_ByCategory.ContainsKey(category))
            {
                // A category with no entries still gets an empty stored sub-collection, so callers
                // never receive null.
                _ByCategory.Add(category, new GARRETRAFormatInfoCollection<T>());
            }

            return _ByCategory[category];
        }

        protected override void InsertItem(int index, T item)
        {
            // The base insert runs first, so a duplicate name throws before the category index is
            // changed.
            base.InsertItem(index, item);
            if (_ByCategory != null)
            {
                ByCategory(item.Category).Add(item);
            }
        }

        protected override void SetItem(int index, T item)
        {
            if (_ByCategory != null)
            {
                // The replaced entry is taken out of its category's sub-collection before the slot
                // is overwritten.
                T old = this[index];
                _ByCategory[old.Category].Remove(old);
            }
            base.SetItem(index, item);
            if (_ByCategory != null)
            {
                ByCategory(item.Category).Add(item);
            }
        }

        protected override void RemoveItem(int index)
        {
            // Captured before removal because afterwards the index points at a different entry or
            // past the end.
            T old = this[index];
            base.RemoveItem(index);
            if (_ByCategory != null)
            {
                _ByCategory[old.Category].Remove(old);
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Dropping the index rather than clearing it makes the next ByCategory call rebuild it
            // from scratch.
            _ByCategory = null;
        }

        internal void WriteXml(System.Xml.XmlWriter writer)
        {
            // The container element mirrors the per-entry element names written by
            // GARRETRAFormatInfoBase.WriteXml.
            string element = typeof(T) == typeof(GARRETRAFormatInfo) ? "GARRETRAFormats" : "GARRETRAInformats";
            writer.WriteStartElement(element);
            foreach (T formatInfo in this)
            {
                formatInfo.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader on the container element; existing entries are cleared first, and an
        /// empty container is just stepped over.
        /// </summary>
        internal void ReadXml(System.Xml.XmlReader reader)
        {
            this.Clear();
            if (!reader.IsEmptyElement)
            {
                string element = typeof(T) == typeof(GARRETRAFormatInfo) ? "GARRETRAFormat" : "GARRETRAInformat";
                bool wasRead = reader.ReadToDescendant(element);
                // Each loop builds the concrete entry type and reads its attributes; if T is
                // neither entry type, no entries are added, but the end element is still consumed.
                if (typeof(T) == typeof(GARRETRAFormatInfo))
                {
                    while (wasRead)
                    {
                        GARRETRAFormatInfo info = new GARRETRAFormatInfo();
                        info.ReadXml(reader);
                        // base.Add still passes through the InsertItem override, so a duplicate
                        // name throws and a built category index is updated.
                        base.Add(info as T);
                        wasRead = reader.ReadToNextSibling(element);
                    }
                }
                else if (typeof(T) == typeof(GARRETRAInformatInfo))
                {
                    while (wasRead)
                    {
                        GARRETRAInformatInfo info = new GARRETRAInformatInfo();
                        info.ReadXml(reader);
                        base.Add(info as T);
                        wasRead = reader.ReadToNextSibling(element);
                    }
                }
                // Consumes the container's end tag so the reader is left after this element for
                // the caller.
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Scans back over trailing digits (codes 48 to 57) and dots (code 46): "DOLLAR12.2" and
        /// "$CHAR20." give "DOLLAR" and "$CHAR", "BEST" is unchanged, and "12.2" gives "".
        /// </summary>
        private static string GetBaseName(string formatOrInformat)
        {
            int i;
            for (i = formatOrInformat.Length - 1; i >= 0; i--)
            {
                char item = formatOrInformat[i];
                if (item < 48 || item > 57)
                {
                    if (item != 46)
                    {
                        break;
                    }
                }
            }
            return formatOrInformat.Substring(0, i + 1);
        }

    }
}
