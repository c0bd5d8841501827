/*
 * Holds the settings of one import as public fields and converts them to and from a flat XML
 * document, with a readable text dump for inspection. ToXML writes one child element per field
 * under an importDataClass root, nesting list items as table, namedRange, column and breakPos
 * elements, with numbers in invariant culture and booleans as True or False. FromXML parses such
 * text, resets every field through InitialiseClassMembers, then fills fields from the root's
 * direct children by element name, so missing elements leave the reset defaults in place. On
 * reading, list entries are filtered: empty and repeated names are dropped, and columns need a
 * name and a positive length. ColumnInfo describes one column and is the element type of the
 * columnInfo list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;




namespace GARRETRA.EC.Task
{
    /// <summary>
    /// Functions for serialising and deserialising Soda for EG Import Data Info.
    /// Access values as members of this class.
    /// </summary>
    public class SodaForEG_ImportDataClass
    {
        /// <summary>
        /// Numeric step counter kept as an int; ToXML writes it in invariant culture and FromXML
        /// reads unparsable text as 0.
        /// </summary>
        public int state;
        public string srcPath;                  // full path, including filename
        public string srcType;                  // LIB or FILE
        public string localSourceFile;          // filename
        public string destFolder;
        public string destDataSet;
        public string serverEncodingName = string.Empty;    // name of advertised encoding from the server
        public bool destIsOSSystem = false;             // is destination a Unix, Linux, or Windows system
        public bool destIsMVSOSFileSystem = false;      // is destination an MVS folder tree or PDS
        /// <summary>
        /// Saved and restored like the other flags; FromXML leaves it false when the element is
        /// missing or is not a boolean word.
        /// </summary>
        public bool destIsMVSOSFileSystemIsInitialized = false;
        public string cleansedDelimitedFile = string.Empty; // filename of file on local box with convert prep work.  Located under %TEMP%
        /// <summary>
        /// FromXML skips empty entries and exact repeats here, keeping the order in which names
        /// first appear.
        /// </summary>
        public List<string> tables = new List<string>();        // list of tables on Teradata appliance
        /// <summary>
        /// Filled by FromXML with the same rules as tables: no empty names, no repeats, first
        /// occurrence kept.
        /// </summary>
        public List<string> namedRanges = new List<string>();  // list of named ranges in Excel spreadsheet
        /// <summary>
        /// Trimmed when read and not checked against tables or namedRanges, so it may name an item
        /// in neither list.
        /// </summary>
        public string selectedItem = string.Empty;              // table or DSNAME, as applicable.  Filters from tables or namedRanges
        public string selectedItemSubType = string.Empty;              // PS or POE, as applicable.  Source type of MVS selected DSN.
        public bool firstRowHasFieldNames = false;      // for text files, CSV and delimited (Teradata does not support a single field name record).
        public string textFileType = string.Empty;              // delimited, CSV, fixed width, MVS data set.  Used with single text file as source
        /// <summary>
        /// Unlike most text fields, FromXML reads this without Trim, so whitespace around a
        /// delimiter stays part of it.
        /// </summary>
        public string delimiter = string.Empty;                 // delimter character.  Comma is default for CSV.
        /// <summary>
        /// Kept as text rather than a number; FromXML trims it and does no numeric check.
        /// </summary>
        public string fieldNameRecord = string.Empty;
        /// <summary>
        /// Also kept as text; nothing here verifies it holds digits or relates it to
        /// fieldNameRecord.
        /// </summary>
        public string dataRecordsStart = string.Empty;
        public string limitRecords = string.Empty;              // numeric text (e.g., 999) or "" for all
        /// <summary>
        /// FromXML keeps only columns with a non-empty name and len above 0, and only the first
        /// column for each name.
        /// </summary>
        public List<ColumnInfo> columnInfo = new List<ColumnInfo>();
        /// <summary>
        /// Order is kept and repeated positions are allowed; FromXML drops entries that are not
        /// integers instead of storing 0.
        /// </summary>
        public List<int> columnBreaks = new List<int>();        // list of character positions where a break occurs for fixed column file
        public bool srcIsSBIP = false;          // stored base import process when set to true
        public string destServer = string.Empty;
        public bool delimiterGuessed = false;   // set to true if the importer determines the delimiter even without the user knowing it


        /// <summary>
        /// Initialize the class.
        /// Note that the intent is to use class as a structure, with members directly accessed.
        /// Class is used rather than struct to simplify use of circular references.  Struct in C++/C# does not allow circular references.
        /// </summary>
        public SodaForEG_ImportDataClass()
        {
            // Runs the same reset FromXML uses, so a new instance and one loaded from a root
            // element with no children hold identical values.
            InitialiseClassMembers();
        }
        

        /// <summary>
        /// Gets the class members back to their defined initial state
        /// </summary>
        private void InitialiseClassMembers()
        {
            // Fresh lists are assigned instead of calling Clear, so any list a caller obtained
            // earlier keeps its old items and is no longer the one this instance updates.
            tables = new List<string>();
            namedRanges = new List<string>();
            columnInfo = new List<ColumnInfo>();
            columnBreaks = new List<int>();

            // Scalars go back to 0, empty strings and false, matching the field initializers
            // above.
            state = 0;
            srcPath = String.Empty;
            srcType = String.Empty;
            localSourceFile = String.Empty;
            destFolder = String.Empty;
            destDataSet = String.Empty;
            destIsOSSystem = false;
            destIsMVSOSFileSystem = false;
            destIsMVSOSFileSystemIsInitialized = false;
            serverEncodingName = String.Empty;
            cleansedDelimitedFile = String.Empty;

            selectedItem = String.Empty;
            selectedItemSubType = String.Empty;
            firstRowHasFieldNames = false;
            textFileType = String.Empty;
            delimiter = String.Empty;
            fieldNameRecord = String.Empty;
            dataRecordsStart = String.Empty;
            limitRecords = String.Empty;

            srcIsSBIP = false;
            destServer = String.Empty;
            delimiterGuessed = false;
        }


        /// <summary>
        /// Replaces every field with values read from XML in the shape ToXML writes. Parsing
        /// happens before the reset, so malformed text makes LoadXml throw an XmlException and
        /// leaves the current values untouched.
        /// </summary>
        public void FromXML(string xml)
        {
            var importDataClass = new System.Xml.XmlDocument();
            importDataClass.LoadXml(xml);

            // Reset only after a successful parse, so elements absent from the XML take default
            // values instead of keeping those from an earlier load.
            InitialiseClassMembers();
            // Only the root's direct children are read; the root's own name is not checked, and
            // element names are matched case-sensitively by the switch.
            System.Xml.XmlNodeList nl = importDataClass.DocumentElement.ChildNodes;
            string innerText;
            int val;
            ColumnInfo col;

            // If an element name appears twice, a later scalar overwrites the earlier one, while a
            // repeated list element appends to what was already read.
            foreach (System.Xml.XmlNode node in nl)
            {
                switch (node.Name)
                {
                    case "state":
                        innerText = node.InnerText.Trim();
                        // TryParse writes straight into the field, so text such as abc leaves
                        // state at 0. NumberStyles.Any also accepts group separators, so 1,000
                        // reads as 1000.
                        int.TryParse(innerText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out state);
                        break;
                    case "srcPath":
                        innerText = node.InnerText.Trim();
                        // Text fields are trimmed when read, so a srcPath written as ' a.txt '
                        // reads back as 'a.txt'.
                        srcPath = innerText;
                        break;
                    case "srcType":
                        innerText = node.InnerText.Trim();
                        srcType = innerText;
                        break;
                    case "localSourceFile":
                        innerText = node.InnerText.Trim();
                        localSourceFile = innerText;
                        break;
                    case "destFolder":
                        innerText = node.InnerText.Trim();
                        destFolder = innerText;
                        break;
                    case "destDataSet":
                        innerText = node.InnerText.Trim();
                        destDataSet = innerText;
                        break;
                    case "destIsOSSystem":
                        innerText = node.InnerText.Trim();
                        // bool.TryParse accepts True or False in any letter case and sets the
                        // field to false on anything else, which matches what ToXML writes with
                        // bool.ToString.
                        bool.TryParse(innerText, out destIsOSSystem);
                        break;
                    case "destIsMVSOSFileSystem":
                        innerText = node.InnerText.Trim();
                        bool.TryParse(innerText, out destIsMVSOSFileSystem);
                        break;
                    case "destIsMVSOSFileSystemIsInitialized":
                        innerText = node.InnerText.Trim();
                        bool.TryParse(innerText, out destIsMVSOSFileSystemIsInitialized);
                        break;
                    case "serverEncodingName":
                        innerText = node.InnerText.Trim();
                        serverEncodingName = innerText;
                        break;
                    case "cleansedDelimitedFile":
                        innerText = node.InnerText.Trim();
                        cleansedDelimitedFile = innerText;
                        break;
                    case "tables":
                        // Only child elements named table count; their text is not trimmed, so an
                        // entry with a trailing space differs from one without.
                        foreach (System.Xml.XmlNode chld in node.ChildNodes)
                        {
                            if (chld.Name == "table")
                            {
                                innerText = chld.InnerText;
                                // List Contains compares strings by ordinal equality, so Sales and
                                // sales are both kept while a second Sales is skipped.
                                if (innerText != string.Empty && (!tables.Contains(innerText)))
                                {
                                    tables.Add(innerText);
                                }
                            }
                        }
                        break;
                    case "namedRanges":
                        // Same filtering as tables: empty names and exact repeats are dropped, and
                        // the first occurrence keeps its place.
                        foreach (System.Xml.XmlNode chld in node.ChildNodes)
                        {
                            if (chld.Name == "namedRange")
                            {
                                innerText = chld.InnerText;
                                if (innerText != string.Empty && (!namedRanges.Contains(innerText)))
                                {
                                    namedRanges.Add(innerText);
                                }
                            }
                        }
                        break;
                    case "selectedItem":
                        innerText = node.InnerText.Trim();
                        selectedItem = innerText;
                        break;
                    case "selectedItemSubType":
                        innerText = node.InnerText.Trim();
                        selectedItemSubType = innerText;
                        break;
                    case "firstRowHasFieldNames":
                        bool.TryParse(node.InnerText, out firstRowHasFieldNames);
                        break;
                    case "textFileType":
                        innerText = node.InnerText.Trim();
                        textFileType = innerText;
                        break;
                    case "delimiter":
                        // Read without Trim, so a delimiter given with surrounding spaces keeps
                        // them.
                        innerText = node.InnerText;
                        delimiter = innerText;
                        break;
                    case "fieldNameRecord":
                        innerText = node.InnerText.Trim();
                        fieldNameRecord = innerText;
                        break;
                    case "dataRecordsStart":
                        innerText = node.InnerText.Trim();
                        dataRecordsStart = innerText;
                        break;
                    case "limitRecords":
                        innerText = node.InnerText.Trim();
                        limitRecords = innerText;
                        break;
                    case "columnInfo":
                        // Iterating the node itself walks its child nodes; anything other than a
                        // column element, such as an XML comment, is skipped.
                        foreach (System.Xml.XmlNode column in node)
                        {
                            if (column.Name != "column") continue;

                            // Each column starts from ColumnInfo defaults, so an omitted inc stays
                            // true and omitted numbers stay 0.
                            col = new ColumnInfo();
                            foreach (System.Xml.XmlNode columnInformation in column.ChildNodes)
                            {
                                switch (columnInformation.Name)
                                {
                                    case "inc":
                                        innerText = columnInformation.InnerText;
                                        // A present but unparsable inc turns false, unlike an
                                        // omitted one; for example inc containing yes gives false.
                                        bool.TryParse(innerText, out col.inc);
                                        break;
                                    case "location":
                                        innerText = columnInformation.InnerText;
                                        // Column texts are not trimmed before parsing, but
                                        // NumberStyles.Any lets surrounding whitespace through; a
                                        // failed parse gives 0.
                                        int.TryParse(innerText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out col.location);
                                        break;
                                    case "name":
                                        innerText = columnInformation.InnerText; ;
                                        // Names are kept exactly as written, spaces included, and
                                        // are later compared with == when checking for duplicates.
                                        col.name = innerText;
                                        break;
                                    case "srcName":
                                        innerText = columnInformation.InnerText; ;
                                        col.srcName = innerText;
                                        break;
                                    case "label":
                                        innerText = columnInformation.InnerText; ;
                                        col.label = innerText;
                                        break;
                                    case "type":
                                        innerText = columnInformation.InnerText; ;
                                        col.type = innerText;
                                        break;
                                    case "len":
                                        innerText = columnInformation.InnerText;
                                        // A length that fails to parse becomes 0, which the filter
                                        // below then uses to exclude the column.
                                        int.TryParse(innerText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out col.len);
                                        break;
                                    case "format":
                                        innerText = columnInformation.InnerText; ;
                                        col.format = innerText;
                                        break;
                                    case "informat":
                                        innerText = columnInformation.InnerText; ;
                                        col.informat = innerText;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Do not include columns with no name or a 0 length.
                            if (col.name != string.Empty && col.len > 0)
                            {
                                // Do not include duplicates, keep the first occurrence.
                                bool found = false;
                                // Example: given columns A with len 8, B with len 0 and A with len
                                // 4, B is dropped for its length and the second A for its name,
                                // leaving only A with len 8.
                                foreach (ColumnInfo column2 in columnInfo)
                                {
                                    if (col.name == column2.name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                // Adding after the scan keeps the first occurrence of each name in
                                // its original position.
                                if (!found)
                                {
                                    columnInfo.Add(col);
                                }
                            }
                        }
                        break;
                    case "columnBreaks":
                        foreach (System.Xml.XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "breakPos":
                                    int pos = 0;
                                    innerText = child.InnerText;
                                    // Only positions that parse are added; breakPos values 12, x,
                                    // 30 give the list 12, 30 in that order.
                                    if (int.TryParse(innerText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out pos))
                                    {
                                        columnBreaks.Add(pos);
                                    }
                                    break;
                            }
                        }
                        break;
                    case "srcIsSBIP":
                        innerText = node.InnerText.Trim();
                        bool.TryParse(innerText, out srcIsSBIP);
                        break;
                    case "destServer":
                        innerText = node.InnerText.Trim();
                        destServer = innerText;
                        break;
                    case "delimiterGuessed":
                        innerText = node.InnerText.Trim();
                        bool.TryParse(innerText, out delimiterGuessed);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Provides a serialised version of the class in XML format with all the contents.
        /// </summary>
        public string ToXML()
        {
            // Builds a new document on each call and only reads fields, so the instance is not
            // changed. Element order is fixed here, though FromXML dispatches by name and does not
            // depend on it.
            var importDataClass = new System.Xml.XmlDocument();
            XmlElement parentNode = importDataClass.CreateElement("importDataClass");
            importDataClass.AppendChild(parentNode);

            XmlElement childNode;
            childNode = importDataClass.CreateElement("state");
            // Invariant culture keeps the digits readable by FromXML, which parses with
            // InvariantInfo whatever the machine culture is.
            childNode.InnerText = state.ToString(NumberFormatInfo.InvariantInfo);
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("srcPath");
            childNode.InnerText = srcPath;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("srcType");
            childNode.InnerText = srcType;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("localSourceFile");
            childNode.InnerText = localSourceFile;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destFolder");
            childNode.InnerText = destFolder;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destDataSet");
            childNode.InnerText = destDataSet;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destIsOSSystem");
            // bool.ToString yields True or False, which bool.TryParse in FromXML reads back.
            childNode.InnerText = destIsOSSystem.ToString();
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destIsMVSOSFileSystem");
            childNode.InnerText = destIsMVSOSFileSystem.ToString();
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destIsMVSOSFileSystemIsInitialized");
            childNode.InnerText = destIsMVSOSFileSystemIsInitialized.ToString();
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("serverEncodingName");
            childNode.InnerText = serverEncodingName;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("cleansedDelimitedFile");
            childNode.InnerText = cleansedDelimitedFile;
            parentNode.AppendChild(childNode);

            // Every list gets a wrapper element even when empty, so an empty list is written as an
            // empty wrapper and reads back as an empty list.
            childNode = importDataClass.CreateElement("tables");
            foreach (string str in tables)
            {
                XmlElement listItemNode = importDataClass.CreateElement("table");
                listItemNode.InnerText = str;
                childNode.AppendChild(listItemNode);
            }
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("namedRanges");
            foreach (string str in namedRanges)
            {
                XmlElement listItemNode = importDataClass.CreateElement("namedRange");
                listItemNode.InnerText = str;
                childNode.AppendChild(listItemNode);
            }
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("selectedItem");
            childNode.InnerText = selectedItem;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("selectedItemSubType");
            childNode.InnerText = selectedItemSubType;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("firstRowHasFieldNames");
            childNode.InnerText = firstRowHasFieldNames.ToString();
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("textFileType");
            childNode.InnerText = textFileType;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("delimiter");
            // XmlDocument escapes markup characters such as & or < when serialising, so such a
            // delimiter is written as an entity and read back as the plain character.
            childNode.InnerText = delimiter;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("fieldNameRecord");
            childNode.InnerText = fieldNameRecord;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("dataRecordsStart");
            childNode.InnerText = dataRecordsStart;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("limitRecords");
            childNode.InnerText = limitRecords;
            parentNode.AppendChild(childNode);

            // Each column is written with all nine sub-elements, defaults included; columns with
            // an empty name or len 0 are written here but FromXML drops them when reading back.
            childNode = importDataClass.CreateElement("columnInfo");
            foreach (ColumnInfo col in columnInfo)
            {
                XmlElement listItemNode = importDataClass.CreateElement("column");
                XmlElement listDetailNode = importDataClass.CreateElement("inc");
                listDetailNode.InnerText = col.inc.ToString();
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("location");
                // Numbers use invariant culture for the same reason as state.
                listDetailNode.InnerText = col.location.ToString(NumberFormatInfo.InvariantInfo);
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("name");
                listDetailNode.InnerText = col.name;
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("srcName");
                listDetailNode.InnerText = col.srcName;
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("label");
                listDetailNode.InnerText = col.label;
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("type");
                listDetailNode.InnerText = col.type;
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("len");
                listDetailNode.InnerText = col.len.ToString(NumberFormatInfo.InvariantInfo);
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("format");
                listDetailNode.InnerText = col.format;
                listItemNode.AppendChild(listDetailNode);

                listDetailNode = importDataClass.CreateElement("informat");
                listDetailNode.InnerText = col.informat;
                listItemNode.AppendChild(listDetailNode);

                childNode.AppendChild(listItemNode);
            }
            parentNode.AppendChild(childNode);

            // Break positions are written in list order, duplicates included.
            childNode = importDataClass.CreateElement("columnBreaks");
            foreach (int pos in columnBreaks)
            {
                XmlElement listItemNode = importDataClass.CreateElement("breakPos");
                listItemNode.InnerText = pos.ToString(NumberFormatInfo.InvariantInfo);
                childNode.AppendChild(listItemNode);
            }
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("srcIsSBIP");
            childNode.InnerText = srcIsSBIP.ToString();
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("destServer");
            childNode.InnerText = destServer;
            parentNode.AppendChild(childNode);

            childNode = importDataClass.CreateElement("delimiterGuessed");
            childNode.InnerText = delimiterGuessed.ToString();
            parentNode.AppendChild(childNode);

            // No whitespace nodes are added and no declaration is created, so the result is a
            // single line starting at the importDataClass element.
            return importDataClass.OuterXml;
        }


        /// <summary>
        /// Provides a stringification of the class.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // Builds a multi-line dump for logs or inspection; its format is not read by FromXML.
            var sb = new StringBuilder();

            // Square brackets make empty values and leading or trailing spaces visible; some lines
            // further down print without them.
            sb.AppendFormat("state = [{0}]\n", state.ToString());
            sb.AppendFormat("srcPath = [{0}]\n", srcPath);
            sb.AppendFormat("srcType = [{0}]\n", srcType);
            sb.AppendFormat("localSourceFile = [{0}]\n", localSourceFile);
            sb.AppendFormat("destFolder = [{0}]\n", destFolder);
            sb.AppendFormat("destDataSet = [{0}]\n", destDataSet);
            sb.AppendFormat("destIsOSSystem = [{0}]\n", destIsOSSystem.ToString());
            sb.AppendFormat("destIsMVSOSFileSystem = [{0}]\n", destIsMVSOSFileSystem.ToString());
            sb.AppendFormat("destIsMVSOSFileSystemIsInitialized = [{0}]\n", destIsMVSOSFileSystemIsInitialized.ToString());
            sb.AppendFormat("serverEncodingName = [{0}]\n", serverEncodingName);
            sb.AppendFormat("cleansedDelimitedFile = [{0}]\n", cleansedDelimitedFile);

            // Each list prints its count followed by one indented line per entry, so an empty list
            // shows only Count = 0.
            sb.AppendFormat("tables (Count = {0})\n", tables.Count.ToString());
            foreach (string table in tables)
            {
                sb.AppendFormat("    table = [{0}]\n", table);
            }

            sb.AppendFormat("namedRanges (Count = {0})\n", namedRanges.Count.ToString());
            foreach (string namedRange in namedRanges)
            {
                sb.AppendFormat("    namedRange = [{0}]\n", namedRange);
            }

            sb.AppendFormat("selectedItem = [{0}]\n", selectedItem);
            sb.AppendFormat("selectedItemSubType = [{0}]\n", selectedItemSubType);
            sb.AppendFormat("firstRowHasFieldNames = {0}\n", firstRowHasFieldNames.ToString());
            sb.AppendFormat("textFileType = [{0}]\n", textFileType);
            sb.AppendFormat("delimiter = [{0}]\n", delimiter);
            sb.AppendFormat("fieldNameRecord = [{0}]\n", fieldNameRecord);
            sb.AppendFormat("dataRecordsStart = [{0}]\n", dataRecordsStart);
            sb.AppendFormat("limitRecords = [{0}]\n", limitRecords);

            // Columns print their name first, then every attribute indented one level deeper.
            sb.AppendFormat("columnsInfo (Count = {0})\n", columnInfo.Count.ToString());
            foreach (ColumnInfo col in columnInfo)
            {
                sb.AppendFormat("    column name = [{0}]\n", col.name);
                sb.AppendFormat("        src name = {0}\n", col.srcName);
                sb.AppendFormat("        inc = {0}\n", col.inc.ToString());
                sb.AppendFormat("        location = {0}\n", col.location.ToString());
                sb.AppendFormat("        type = {0}\n", col.type);
                sb.AppendFormat("        label = {0}\n", col.label);
                sb.AppendFormat("        len = {0}\n", col.len.ToString());
                sb.AppendFormat("        format = {0}\n", col.format);
                sb.AppendFormat("        informat = {0}\n", col.informat);
            }

            sb.AppendFormat("columnBreaks (Count = {0})\n", columnBreaks.Count.ToString());
            foreach (int pos in columnBreaks)
            {
                sb.AppendFormat("    breakPos = {0}\n", pos.ToString());
            }

            sb.AppendFormat("srcIsSBIP = {0}\n", srcIsSBIP.ToString());
            sb.AppendFormat("destServer = {0}\n", destServer);
            sb.AppendFormat("delimiterGuessed = {0}\n", delimiterGuessed.ToString());

            // Lines end with \n only, not the platform newline.
            return sb.ToString();
        }
    }


    /// <summary>
    /// Mutable record for one column, used as the element type of columnInfo and filled field by
    /// field in FromXML.
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// Set to true in the constructor, unlike the other fields, which start at 0 or empty.
        /// </summary>
        public bool inc;
        public int location;
        public string name;
        public string srcName;
        public string label;
        public string type;
        /// <summary>
        /// FromXML keeps a column only when this is above 0.
        /// </summary>
        public int len;
        public string format;
        public string informat;

        public ColumnInfo()
        {
            inc = true;
            // new int() is 0, the same as default(int).
            location = new int();
            name = String.Empty;
            srcName = String.Empty;
            label = String.Empty;
            type = String.Empty;
            len = new int();
            format = String.Empty;
            informat = String.Empty;
        }
    }
}
