using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Reflection;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Globalization;

using log4net;

namespace GARRETRA.EC.Format
{
    /// <summary>
    /// The GARRETRAFormatter class is the main class for working with GARRETRA formats and informats.
    /// </summary>
    public partial class GARRETRAFormatter
    {
        // Class static members:

        /// <summary>
        /// Default GARRETRA format to be used for date type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultDateFormat = new GARRETRAFormat("MMDDYY", 10, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for date type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultDateInformat = new GARRETRAFormat("MMDDYY", 10, 0);
        /// <summary>
        /// Default GARRETRA format to be used for date-time type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultDateTimeFormat = new GARRETRAFormat("DATETIME", 20, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for date-time type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultDateTimeInformat = new GARRETRAFormat("DATETIME", 20, 0);
        /// <summary>
        /// Default GARRETRA format to be used for time type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultTimeFormat = new GARRETRAFormat("TIME", 10, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for time type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultTimeInformat = new GARRETRAFormat("TIME", 10, 0);
        /// <summary>
        /// Default GARRETRA format to be used for currency type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultCurrencyFormat = new GARRETRAFormat("DOLLAR", 10, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for currency type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultCurrencyInformat = new GARRETRAFormat("DOLLAR", 10, 0);
        /// <summary>
        /// Default GARRETRA format to be used for numeric type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultNumericFormat = new GARRETRAFormat("BEST", 12, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for numeric type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultNumericInformat = new GARRETRAFormat("F", 10, 0);
        /// <summary>
        /// Default GARRETRA format to be used for character type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultCharacterFormat = new GARRETRAFormat("$", 12, 0);
        /// <summary>
        /// Default GARRETRA informat to be used for character type objects.
        /// </summary>
        public static readonly GARRETRA.EC.Format.GARRETRAFormat DefaultCharacterInformat = new GARRETRAFormat("$", 12, 0);

        /// <summary>
        /// Default column length for GARRETRA numeric tables.
        /// </summary>
        public static readonly int DefaultNumericColumnLength = 8;
        /// <summary>
        /// Default column length for GARRETRA character tables.
        /// </summary>
        public static readonly int DefaultCharacterColumnLength = 12;

        /// <summary>
        /// Array of formats and informats to be ignored when retrieving the lists from the GARRETRA formatting server.
        /// </summary>
        public static string[] FormatsToIgnore = new string[] { "$F", "$FREE", "$FREEC", "$SASNAME", "$VARYING", "D", "FREE", "ROW" };


        // Private instance variables and constants:

        string _cachePath;
        IWorkspace _garretraWS;
        bool _retrievedFormatsFromServer;

        static Dictionary<string, string> cultureToGARRETRALang = new Dictionary<string, string>
        {
            { "af", "AFR" },
            { "ca", "CAT" },
            { "hr", "CRO" },
            { "cs", "CSY" },
            { "da", "DAN" },
            { "nl", "NLD" },
            { "fi", "FIN" },
            { "fr", "FRA" },
            { "de", "DEU" },
            { "hu", "HUN" },
            { "it", "ITA" },
            { "mk", "MAC" },
            { "no", "NOR" },
            { "pl", "POL" },
            { "pt", "PTG" },
            { "ru", "RUS" },
            { "sl", "SLO" },
            { "es", "ESP" },
            { "sv", "SVE" },
            { "fr-CH", "FRS" },
            { "de-CH", "DES" }
        };

        static Dictionary<string, string> GARRETRALangToCulture = new Dictionary<string, string>
        {
            { "AFR", "af-ZA" },
            { "CAT", "ca-ES" },
            { "CRO", "hr-HR" },
            { "CSY", "cs-CZ" },
            { "DAN", "da-DK" },
            { "NLD", "nl-NL" },
            { "FIN", "fi-FI" },
            { "FRA", "fr-FR" },
            { "DEU", "de-DE" },
            { "HUN", "hu-HU" },
            { "ITA", "it-IT" },
            { "MAC", "mk-MK" },
            { "NOR", "nb-NO" },
            { "POL", "pl-PL" },
            { "PTG", "pt-PT" },
            { "RUS", "ru-RU" },
            { "SLO", "sl-SI" },
            { "ESP", "es-ES" },
            { "SVE", "sv-SE" },
            { "FRS", "fr-CH" },
            { "DES", "de-CH" }
        };

        /// <summary>Creates a GARRETRAFormatter without a workspace.</summary>
        /// <remarks>Use this to create GARRETRAFormatter programatically</remarks>
        public GARRETRAFormatter()
        { }

        /// <summary>
        /// This constructor can be used to create GARRETRAFormatter programmatically if a workspace is available
        /// </summary>
        /// <param name="ws">workspace</param>
        public GARRETRAFormatter(IWorkspace ws)
        {
            // set the server
            _garretraWS = ws;
        }


        static ILog logger = LogManager.GetLogger(typeof(GARRETRAFormatter));

        /// <summary>
        /// Property to get the cache file name of formats from the specific GARRETRA Workspace object and the CachePath specified
        /// This may be useful to find the timestamp of cached formats
        /// </summary>
        public string CacheFilePath
        {
            get
            {
                return GetCacheFilePath(this._garretraWS, this.CachePath);
            }
        }

        /// <summary>
        /// Property to get and set the cache path for GARRETRA formats
        /// This property should be set before using the GetColumnType() method
        /// If not set and the formats and informats need to be retrieved from the server,
        /// the cache file will be saved in the executing assembly directory
        /// </summary>
        /// <value>
        /// Should be set to the full path of the sub directory in which cached GARRETRA formats will be stored
        /// </value>
        public string CachePath
        {
            get
            {
                return _cachePath;
            }
            set
            {
                _cachePath = value;
            }
        }

        public bool DirtyFlag
        {
            set
            {
                _dirtyFlag = value;
            }
            get { return _dirtyFlag; }
        }

        private bool _dirtyFlag = true ;

        /// <summary>
        /// Property of a collection of built-in GARRETRA formats that are stored in an executable-embedded resource.
        /// </summary>
        public static GARRETRAFormatInfoCollection<GARRETRAFormatInfo> BuiltinFormats
        {
            get
            {
                if (_attemptedToRetrieveBuiltinFormats == false)
                {
                    RetrieveBuiltinFormats();
                }
                return _builtinFormats;
            }
        }

        /// <summary>
        /// Property of a collection of GARRETRA formats on the server.
        /// </summary>
        /// <remarks>
        /// All interaction with the GARRETRA server is made with two cache files. The formats read in from the server are stored in a cache file
        /// in the CachePath directory. If formats are added to the local machine, it is best to delete the cache file by calling ClearCache()
        /// and then calling this property.
        /// </remarks>
        public GARRETRAFormatInfoCollection<GARRETRAFormatInfo> ServerFormats
        {
            get
            {
                BuildServerFormatLists();
                return _serverFormats;
            }
        }

        /// <summary>
        /// This property gets the list of formats.
        /// If there is a workspace available, the server formats are returned, otherwise the built-in formats are returned.
        /// </summary>
        public GARRETRAFormatInfoCollection<GARRETRAFormatInfo> Formats
        {
            get
            {
                if (this.IsUsingServer)
                {
                    return this.ServerFormats;
                }
                else
                {
                    return BuiltinFormats;
                }
            }
        }

        /// <summary>
        /// Property of a collection of built-in GARRETRA informats that are stored in an executable-embedded resource.
        /// </summary>
        public static GARRETRAFormatInfoCollection<GARRETRAInformatInfo> BuiltinInformats
        {
            get
            {
                if (_attemptedToRetrieveBuiltinFormats == false)
                {
                    RetrieveBuiltinFormats();
                }
                return _builtinInformats;
            }
        }


        /// <summary>
        /// Property of a collection of GARRETRA informats on the server.
        /// </summary>
        /// <remarks>
        /// All interaction with the GARRETRA server is made with two cache files. The informats read in from the server are stored in a cache file
        /// in the CachePath directory. If informats are added to the local machine, it is best to delete the cache file by calling ClearCache()
        /// and then calling this property.
        /// </remarks>
        public GARRETRAFormatInfoCollection<GARRETRAInformatInfo> ServerInformats
        {
            get
            {
                BuildServerFormatLists();
                return _serverInformats;
            }
        }


        /// <summary>
        /// This property gets the list of informats.
        /// If there is a workspace available, the server informats are returned, otherwise the built-in informats are returned.
        /// </summary>
        public GARRETRAFormatInfoCollection<GARRETRAInformatInfo> Informats
        {
            get
            {
                if (this.IsUsingServer)
                {
                    return this.ServerInformats;
                }
                else
                {
                    return BuiltinInformats;
                }
            }
        }

        public IWorkspace Workspace
        { 
            get { return _garretraWS; }
            set { _garretraWS = value; }
        }

        /// <summary>
        /// Indicates if we have established a workspace connection or not.
        /// </summary>
        public bool IsUsingServer
        {
            get
            {
                return ((_garretraWS != null) ? true : false);
            }
        }

        /// <summary>
        /// Indicates whether we have successfully retrieved the lists
        /// from the workspace or not.
        /// </summary>
        private bool RetrievedFormatsFromServer
        {
            get { return (_retrievedFormatsFromServer); }
        }

        static GARRETRAFormatInfoCollection<GARRETRAFormatInfo> _builtinFormats = null;
        static GARRETRAFormatInfoCollection<GARRETRAFormatInfo> _serverFormats = null;
        static GARRETRAFormatInfoCollection<GARRETRAInformatInfo> _builtinInformats = null ;
        static GARRETRAFormatInfoCollection<GARRETRAInformatInfo> _serverInformats = null;
        static bool _attemptedToRetrieveBuiltinFormats = false; //to keep track of our attempt to get the builtin formats.

        /// <summary>
        /// This method will return the ColumnType for a particular format and informat.  This method must extrapolate the
        /// appropriate ColumnType, as generally, the server is not returning ColumnTypes from these calls.
        /// </summary>
        /// <param name="garretraType">GARRETRA type in the table, if known. Otherwise, Unknown.</param>
        /// <param name="format">The format to determine the column type.  If Empty, then GARRETRAFormat.Empty in which case use informat to determine column type.</param>
        /// <param name="informat">The informat to use as an alternate.  Could be GARRETRAFormat.Empty.</param>
        public static ColumnType GetColumnType(GARRETRAColumnType garretraType, GARRETRAFormat format, GARRETRAFormat informat)
        {

            ColumnType columnType = ColumnType.Unknown;
            ColumnType columnTypeFormat = ColumnType.Unknown;
            ColumnType columnTypeInformat = ColumnType.Unknown;

            if (format != GARRETRAFormat.Empty)
            {
                if (BuiltinFormats.Contains(format))
                {
                    GARRETRAFormatInfo sfi = BuiltinFormats[format];
                    columnTypeFormat = sfi.ColumnType;
                    //
                    // Only use Format column type if the garretraType is Unkown or if it matches the GARRETRAColumnType of the
                    // Format; otherwise Informat column type will be used.
                    //
                    if (garretraType == GARRETRAColumnType.Unknown ||
                        garretraType == sfi.GARRETRAColumnType)
                    {
                        columnType = columnTypeFormat;
                    }
                }
            }
            if (informat != GARRETRAFormat.Empty)
            {
                if (columnType == ColumnType.Unknown || columnType == default(ColumnType))
                {
                    if (BuiltinInformats.Contains(informat))
                    {
                        GARRETRAInformatInfo sifi = BuiltinInformats[informat];
                        columnTypeInformat = sifi.ColumnType;
                        //
                        // Only use informat column type if the garretraType is Unkown or if it matches the GARRETRAColumnType of the
                        // informat; otherwise a generic Numeric or Character column type will be assigned depending upon
                        // GARRETRACoumnType.
                        //
                        if (garretraType == GARRETRAColumnType.Unknown ||
                            garretraType == sifi.GARRETRAColumnType)
                        {
                            if (columnTypeInformat != ColumnType.Unknown)
                            {
                                columnType = columnTypeInformat;
                            }
                        }
                    }
                }
            }

            if (columnType == ColumnType.Unknown)
            {
                switch (garretraType)
                {
                    case GARRETRAColumnType.Character:
                        columnType = ColumnType.Character;
                        break;
                    case GARRETRAColumnType.Numeric:
                        columnType = ColumnType.Numeric;
                        break;
                    default: // Unknown
                        break;
                }
            }

            return columnType;
        }

        /// <summary>
        /// This method will return the ColumnType for a particular format and informat.  This method must extrapolate the
        /// appropriate ColumnType, as generally, the server is not returning ColumnTypes from these calls.
        /// </summary>
        /// <param name="format">The format to determine the column type.  If Empty, then GARRETRAFormat.Empty in which case use informat to determine column type.</param>
        /// <param name="informat">The informat to use as an alternate.  Could be GARRETRAFormat.Empty.</param>
        public static ColumnType GetColumnType(GARRETRAFormat format, GARRETRAFormat informat)
        {
            return GetColumnType(GARRETRAColumnType.Unknown, format, informat);
        }
        
        /// <summary>
        /// This method will return the FormatCategory for a particular format and informat.  This method must extrapolate the
        /// appropriate FormatCategory, as generally, the server is not returning FormatCategory from these calls.
        /// </summary>
        /// <param name="garretraType">GARRETRA type in the table, if known. Otherwise, Unknown.</param>
        /// <param name="format">The format to determine the column type.  If Empty, then GARRETRAFormat.Empty in which case use informat to determine column type.</param>
        /// <param name="informat">The informat to use as an alternate.  Could be GARRETRAFormat.Empty.</param>
        public static FormatCategory GetFormatType(GARRETRAColumnType garretraType, GARRETRAFormat format, GARRETRAFormat informat)
        {
            FormatCategory category = FormatCategory.None;
            FormatCategory tempCategory = FormatCategory.None;
            FormatCategory tempCategory2 = FormatCategory.None;

            if (format != GARRETRAFormat.Empty)
            {
                if (BuiltinFormats.Contains(format))
                {
                    GARRETRAFormatInfo sfi = BuiltinFormats[format];
                    tempCategory = sfi.Category;
                    //
                    // Only use Format category if the garretraType is Unkown or if it matches the GARRETRAColumnType of the
                    // Format; otherwise Informat column type will be used.
                    //
                    if (garretraType == GARRETRAColumnType.Unknown ||
                        category == FormatCategory.UserDefined ||
                        garretraType == sfi.GARRETRAColumnType)
                    {
                        category = tempCategory;
                    }
                }
            }
            if (informat != GARRETRAFormat.Empty)
            {
                if (category == FormatCategory.None ||
                    category == FormatCategory.UserDefined ||
                    category == FormatCategory.Numeric)
                {
                    if (BuiltinInformats.Contains(informat))
                    {
                        GARRETRAInformatInfo sifi = BuiltinInformats[informat];
                        tempCategory2 = sifi.Category;
                        //
                        // Only use informat category if the garretraType is Unkown or if it matches the GARRETRAColumnType of the
                        // informat; otherwise a generic Numeric or Character category will be assigned depending upon
                        // GARRETRACoumnType.
                        //
                        if (garretraType == GARRETRAColumnType.Unknown ||
                            garretraType == sifi.GARRETRAColumnType)
                        {
                            if (tempCategory2 != FormatCategory.None)
                            {
                                category = tempCategory2;
                            }
                        }
                    }
                }
            }

            if (category == FormatCategory.None ||
                category == FormatCategory.UserDefined)
            {
                switch (garretraType)
                {
                    case GARRETRAColumnType.Character:
                        category = FormatCategory.Character;
                        break;
                    case GARRETRAColumnType.Numeric:
                        category = FormatCategory.Numeric;
                        break;
                    default: // Unknown
                        break;
                }
            }

            return category;
        }

        public static FormatCategory GetFormatGroups(ColumnType columnType, out bool useDefault)
        {
            FormatCategory result = FormatCategory.All;
            useDefault = false;

            switch (columnType)
            {
                case ColumnType.Character:
                    result = FormatCategory.Character;
                    useDefault = false;
                    break;
                case ColumnType.Currency:
                    result = FormatCategory.Numeric | FormatCategory.Currency;
                    useDefault = true;
                    break;
                case ColumnType.Date:
                    result = FormatCategory.Numeric | FormatCategory.Date | FormatCategory.DateTime;
                    useDefault = true;
                    break;
                case ColumnType.Numeric:
                    result = FormatCategory.Numeric | FormatCategory.Date | FormatCategory.Time | FormatCategory.DateTime | FormatCategory.Currency;
                    useDefault = false;
                    break;
                case ColumnType.Time:
                    result = FormatCategory.Numeric | FormatCategory.Time;
                    useDefault = true;
                    break;
                default:
                    result = FormatCategory.Character;
                    useDefault = false;
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// This method will return the full path of the cache file that would be created or used by GARRETRAFormatter
        /// </summary>
        /// <param name="sasws">The GARRETRA.IWorkspace object. If null, an exception will be thrown</param>
        /// <param name="cachePath">Path of the cache directory</param>
        /// <returns>Fully qualified path of the file used for the cache</returns>
        public static string GetCacheFilePath(IWorkspace sasws, string cachePath)
        {
            if (sasws == null)
            {
                throw new System.ArgumentNullException("sasws", "A null value is not acceptable for the GARRETRA.IWorkspace parameter. A valid GARRETRA Workspace is required.");
            }
            string c = cachePath == null ? string.Empty : cachePath.Trim();
            if (c.Length != 0)
            {   // if cache path given, need the file path separator at the end
                c += cachePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? string.Empty : Path.DirectorySeparatorChar.ToString();
            }
            return c + "FormatCache-" + sasws.UniqueIdentifier + ".dat";
        }

        public class FormatEnumerationEventArgs : EventArgs
        {
            private bool _Busy;
            public bool Busy
            {
                set
                {
                    _Busy = value;
                }
                get
                {
                    return _Busy;
                }
            }

            public FormatEnumerationEventArgs()
            {
                _Busy = true;
            }

            public FormatEnumerationEventArgs(bool busy)
            {
                _Busy = busy;
            }
        }
        
        [Category("Misc"), Description("Fired before and after the format enumeration. Usually used to inform the consumer to change to the hourglass cursor.")]
        public event EventHandler<FormatEnumerationEventArgs> FormatEnumeration;

        private static void SerializeServerFormats(string xmlFilePath)
        {
            TextWriter tw = new StreamWriter(xmlFilePath, false, Encoding.UTF8);
            XmlTextWriter xw = new XmlTextWriter(tw);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            xw.WriteStartElement("GARRETRAFormatsAndInformats");

            _serverFormats.WriteXml(xw);
            _serverInformats.WriteXml(xw);

            xw.WriteEndElement();
            tw.Close();
        }

        /// <summary>
        /// Populate the server formats and informats collections from an xml format file.
        /// </summary>
        /// <param name="xmlFilePath">Simple file path of the XML file</param>
        private static void DeserializeServerFormats(string xmlFilePath)
        {
            // init the collections
            _serverFormats = new GARRETRAFormatInfoCollection<GARRETRAFormatInfo>();
            _serverInformats = new GARRETRAFormatInfoCollection<GARRETRAInformatInfo>();

            // load up the document
            TextReader tr = new StreamReader(xmlFilePath);
            XmlTextReader xr = new XmlTextReader(tr);
            xr.XmlResolver = null;

            // need this stuff to report when the ReadXml doesn't work
            bool hadProblems = false;
            string exceptionMessage = string.Empty;

            try
            {
                if (xr.ReadToDescendant("GARRETRAFormatsAndInformats") && !xr.IsEmptyElement)
                {	// step into GARRETRAFormatsAndInformats
                    xr.Read();
                    // keep reading until we hit the end element
                    while (xr.MoveToContent() != XmlNodeType.EndElement)
                    {	// look for our starting point
                        if (xr.Name == "GARRETRAFormats")
                        {	// adds to the end
                            _serverFormats.ReadXml(xr);
                        }
                        else if (xr.Name == "GARRETRAInformats")
                        {	// adds to the end
                            _serverInformats.ReadXml(xr);
                        }
                    }
                }
                else
                {
                    hadProblems = true;
                    exceptionMessage = "Did not find the GARRETRAFormatsAndInformats root element.";
                }
            }
            catch (Exception e)
            {
                hadProblems = true;
                exceptionMessage = e.Message;
            }
            xr.Close();
            tr.Close();

            if (hadProblems)
            {
                string msg = string.Format("Formats/informats xml in unexpected format.  Details:\r\n{0}", exceptionMessage);
                System.Diagnostics.Trace.WriteLine(msg);
            }
            logger.InfoFormat("Loaded {0} GARRETRA formats and {1} GARRETRA informats from the serialized formats XML file {2}."
                , _serverFormats.Count, _serverInformats.Count, xmlFilePath);
        }

        private static void SerializeBuiltinFormats(string xmlFilePath)
        {
            TextWriter tw = new StreamWriter(xmlFilePath);
            XmlTextWriter xw = new XmlTextWriter(tw);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();

            xw.WriteStartElement("GARRETRAFormatsAndInformats");
            _builtinFormats.WriteXml(xw);
            _builtinInformats.WriteXml(xw);

            xw.WriteEndElement();
            tw.Close();
        }

        private static void RetrieveBuiltinFormats()
        {
            // init the collections
            _builtinFormats = new GARRETRAFormatInfoCollection<GARRETRAFormatInfo>();
            _builtinInformats = new GARRETRAFormatInfoCollection<GARRETRAInformatInfo>();

            // load up the document
            Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GARRETRA.EC.Format.BuiltinFormats.xml");
            
            TextReader tr = new StreamReader(resourceStream);
            XmlTextReader xr = new XmlTextReader(tr);

            // need this stuff to report when the ReadXml doesn't work
            bool hadProblems = false;
            string exceptionMessage = string.Empty;

            try
            {
                if (xr.ReadToDescendant("GARRETRAFormatsAndInformats") && !xr.IsEmptyElement)
                {	// step into GARRETRAFormatsAndInformats
                    xr.Read();
                    // keep reading until we hit the end element
                    while (xr.MoveToContent() != XmlNodeType.EndElement)
                    {	// look for our starting point
                        if (xr.Name == "GARRETRAFormats")
                        {	// adds to the end
                            _builtinFormats.ReadXml(xr);
                        }
                        else if (xr.Name == "GARRETRAInformats")
                        {	// adds to the end
                            _builtinInformats.ReadXml(xr);
                        }
                    }
                }
                else
                {
                    hadProblems = true;
                    exceptionMessage = "Did not find the GARRETRAFormatsAndInformats root element.";
                }
            }
            catch (Exception e)
            {
                hadProblems = true;
                exceptionMessage = e.Message;
            }
            xr.Close();
            tr.Close();

            if (hadProblems)
            {
                string msg = string.Format("Formats/informats xml in unexpected format.  Details:\r\n{0}", exceptionMessage);
                System.Diagnostics.Trace.WriteLine(msg);
            }
            logger.InfoFormat("Loaded {0} GARRETRA formats and {1} GARRETRA informats from the static XML table."
                , _builtinFormats.Count, _builtinInformats.Count);

            _attemptedToRetrieveBuiltinFormats = true;
        }

        private void BuildServerFormatLists()
        {
            //only build the lists if (1) we need to and (2) we can.
            if ((_garretraWS != null) && (_retrievedFormatsFromServer == false))
            {
                //retrieve the collection
                RetrieveServerFormats();
            }
        }

        enum SASIFType
        {
            Format,
            Informat
        }
        enum GARRETRAImplType
        {
            GARRETRAInstalled,
            PROCFormat
        }

        /// <summary>
        /// This method will clear the cache associated with the
        /// GARRETRAFormatter.
        /// </summary>
        public void ClearCache()
        {
            // set this to true so we will re-retrieve from the server next time.
            _dirtyFlag = true;
            this._retrievedFormatsFromServer = false;

            //remove the file.
            if (string.IsNullOrEmpty(_cachePath) == false)
            {
                string cacheName = GetCacheFilePath(this._garretraWS, this._cachePath);
                FileInfo cacheFile = new FileInfo(cacheName);
                cacheFile.Delete();
            }
        }

        /// <summary>
        /// Method to get the column type after looking up the type of the format.
        /// One method for each of the format or informat is provided.
        /// Note that if ColumnType.Unkown is returned back then the format or informat was not found in the builtin list
        /// or no connection to the workspace server could not be established.
        /// </summary>
        /// <param name="format">name of the GARRETRA format</param>
        public ColumnType GetColumnTypeFromFormat(string format)
        {
            return this.GetColumnType(format, false);
        }

        /// <summary>Method to get the column type after looking up the type of the format.
        /// One method for each of the format or informat is provided.
        /// Note that if ColumnType.Unkown is returned back then the format or informat was not found in the builtin list
        /// or no connection to the workspace server could not be established.
        /// </summary>
        /// <param name="informat">name of the GARRETRA informat</param>
        public ColumnType GetColumnTypeFromInformat(string informat)
        {
            return this.GetColumnType(informat, true);
        }
        
        internal ColumnType GetColumnType(string formatOrInformat, bool isInformat)
        {
            if (string.IsNullOrEmpty(formatOrInformat)) { return ColumnType.Unknown; }
            string theFormat;
            if (formatOrInformat[0] == '$')  
            {	// looks like a character format...
                theFormat = formatOrInformat.ToUpper();
                if (theFormat.StartsWith(@"$GEOREF"))
                {
                    return ColumnType.GeoRef;
                }
                return ColumnType.Character;
            }

            if (!isInformat && !Formats.Contains(formatOrInformat)
                || isInformat && !Informats.Contains(formatOrInformat))
            {
                return ColumnType.Unknown;
            }

            GARRETRAFormatInfoBase fi;
            if (!isInformat)
            {
                fi = Formats[formatOrInformat];
            }
            else
            {
                fi = Informats[formatOrInformat];
            }
            return fi.ColumnType;
        }


        /// <summary>
        /// Static method to get the equivalent Excel format for GARRETRA format. You will need to use the
        /// garretraFormat.ToString method to convert the garretraFormat to what it is typically represented as outside of
        /// this object model.
        /// </summary>
        /// <param name="garretraFormat">GARRETRA format object to be converted into a similar Excel format (e.g. '$16.' maps to 'General').</param>
        public static string GetExcelFormat(GARRETRAFormat garretraFormat)
        {
            ExcelFormatType excelFormatType;
            return GetExcelFormat(garretraFormat, out excelFormatType);
        }

        /// <summary>
        /// Static method to get the equivalent Excel format for GARRETRA format and output its type too. You will need to use the
        /// garretraFormat.ToString method to convert the garretraFormat to what it is typically represented as outside of
        /// this object model.
        /// </summary>
        /// <param name="garretraFormat">GARRETRA format object to be converted into a similar Excel format (e.g. '$16.' maps to 'General').</param>
        /// <param name="excelFormatType">Output parameter representing the Excel format type.</param>
        public static string GetExcelFormat(GARRETRAFormat garretraFormat, out ExcelFormatType excelFormatType)
        {
            excelFormatType = ExcelFormatType.NotFound;
            if (garretraFormat == GARRETRAFormat.Empty)
            {
                return "General";
            }
            StringBuilder toBeReturned = new StringBuilder(30);

            if (IsInternationalFormat(garretraFormat))
            {
                string actualLocale = GetLocaleSpecificDateFormat(garretraFormat);
                if (actualLocale != null)
                {
                    garretraFormat = new GARRETRAFormat(actualLocale, garretraFormat.Width, garretraFormat.Decimal);
                }
                //otherwise, it is already locale-specific, and there's nothing to do...
            }

            if (BuiltinFormats.Contains(garretraFormat))
            {
                GARRETRAFormatInfo builtin = BuiltinFormats[garretraFormat];

                toBeReturned.Append(builtin.ExcelFormat);
                if (builtin.ExcelFormat.StartsWith("="))
                {
                    excelFormatType = ExcelFormatType.Formula;
                }
                else
                {
                    excelFormatType = ExcelFormatType.Standard;
                    bool specialFormatRequired = true;

                    Regex regexNLMNIL = new Regex(@"^nlmni([a-z]{3})$", RegexOptions.IgnoreCase);
                    Match matchNLMNIL = regexNLMNIL.Match(garretraFormat.Name);
                    if (matchNLMNIL.Success)
                    {
                        toBeReturned.AppendFormat("[${0}] #,##0_);([${0}] #,##0)",
                            matchNLMNIL.Groups[1].Value);
                    }
                    Regex regexNLMNL = new Regex(@"^nlmnl([a-z]{3})$", RegexOptions.IgnoreCase);
                    Match matchNLMNL = regexNLMNL.Match(garretraFormat.Name);
                    if (matchNLMNL.Success)
                    {
                        toBeReturned.AppendFormat("[${0}] #,##0_);([${0}] #,##0)",
                            matchNLMNL.Groups[1].Value);
                    }

                    switch (builtin.Name.ToUpper())
                    {
                        case "NLDATE":
                            toBeReturned.Append(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLower());
                            break;
                        case "NLDATM":
                            toBeReturned.AppendFormat("{0} h:mm:ss", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLower());
                            break;
                        case "NLDATMAP":
                            toBeReturned.AppendFormat("{0} h:mm:ss AM/PM", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLower());
                            break;
                        case "NLDATMW":
                            toBeReturned.AppendFormat("{0} hh:mm:ss", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLower());
                            break;
                        case "NLMNY":
                        case "NLMNYI":
                            toBeReturned.AppendFormat("\"{0}\"#,##0_);(\"{0}\"#,##0)", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol);
                            break;
                        case "NLPCT":
                        case "NLPCTI":
                            toBeReturned.AppendFormat("#,##0{0}", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
                            break;
                        case "NLPCTN":
                            toBeReturned.AppendFormat("0{0}", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
                            break;
                        case "NLPCTP":
                            toBeReturned.AppendFormat("0{0};(0{0})", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
                            break;
                        case "FRACT":
                            if (garretraFormat.Width > 5)
                            {
                                int ans = garretraFormat.Width / 2;
                                toBeReturned.Replace(toBeReturned.ToString(), "#\\ /");
                                InsertCharacterOneOrMoreTimes(ref toBeReturned, 4, ans, '?');
                                InsertCharacterOneOrMoreTimes(ref toBeReturned, 3, ans, '?');
                                excelFormatType = ExcelFormatType.Custom;
                            }
                            break;
                        case "Z":
                            //GARRETRA: z9.1 => display "123.4"; GARRETRA Excel output for cell: "123.4"
                            //GARRETRA: z5.1 => display "  0.6"; GARRETRA Excel output for cell: " 0.6"
                            //GARRETRA: z4.1 => display " -0.6"; GARRETRA Excel output for cell: "-0.6"
                            //GARRETRA: z3.1 => display " .6"; GARRETRA Excel output for cell: ".6"
                            //GARRETRA: z2.1 => display "."; GARRETRA Excel output for cell: "."
                            //so you can't get Excel to exactly duplicate GARRETRA output unless GARRETRA happens to handle leading zeros
                            //the way Excel does - and it apparently doesn't
                            //so, settle for the next closest match: display leading zeros
                            //the cost is a more cluttered layout
                            if (garretraFormat.Decimal > 0)
                            {
                                int count = garretraFormat.Width - garretraFormat.Decimal;
                                if (count < 0)
                                    count = 0;
                                toBeReturned.Replace(toBeReturned.ToString(), ".");
                                InsertCharacterOneOrMoreTimes(ref toBeReturned, 1, garretraFormat.Decimal, '0');
                                InsertCharacterOneOrMoreTimes(ref toBeReturned, 0, count, '0');
                            }
                            else
                            {
                                toBeReturned.Remove(0, toBeReturned.Length);
                                InsertCharacterOneOrMoreTimes(ref toBeReturned, 0, garretraFormat.Width, '0');
                            }
                            break;
                        default:
                            specialFormatRequired = false;
                            break;
                    }

                    if (specialFormatRequired == false)
                    {
                        //some formats hardcoded 3-digit; GARRETRA displays 4-digit (e.g. monyy)
                        //only problem really only with date formats, but no way to alter alignment in GARRETRA Excel
                        //given width, display fewer characters when width is 3
                        //but maintain special display for other width settings, e.g. width 2
                        //(presumably more than 2 and not 0, since could only be specified by explicit formating within steps)
                        if (builtin.ExcelFormat.EndsWith("mmmm"))
                        {
                            if(garretraFormat.Width > 0 && garretraFormat.Width < 4)
                                toBeReturned.Replace("mmmm", "mmm");
                        }
                        else if(builtin.ExcelFormat.EndsWith("dddd") )
                        {
                            if(garretraFormat.Width > 0 && garretraFormat.Width < 4)
                                toBeReturned.Replace("dddd", "ddd");
                        }
                    }

                    //ensure that we add on decimal places if specified by the format
                    //except for these formats, whose excelFormat already has decimal places
                    if (garretraFormat.Decimal > 0)
                    {
                        string toBeModified = toBeReturned.ToString();
                        
                        Regex regexDateTime = new Regex("mm:ss");
                        if(String.Compare(builtin.Name, "DATETIME") == 0 ||
                            String.Compare(builtin.Name, "DATEAMPM") == 0 ||
                            String.Compare(builtin.Name, "MMSS") == 0 ||
                            String.Compare(builtin.Name, "TIME") == 0 ||
                            String.Compare(builtin.Name, "TIMEAMPM") == 0 ||
                            String.Compare(builtin.Name, "TOD") == 0)
                        {
                            string replaceWith = "mm:ss." + String.Empty.PadRight(Math.Min(garretraFormat.Decimal, 3), '0');
                            toBeModified = regexDateTime.Replace(toBeReturned.ToString(), replaceWith);
                        }
                        else if (String.Compare(builtin.Name, "HHMM") == 0 ||
                            String.Compare(builtin.Name, "HOUR") == 0)
                        {
                        }
                        else
                        {
                            if (toBeModified == "0")
                            {
                                toBeModified = "0." + String.Empty.PadRight(garretraFormat.Decimal, '0');
                            }
                            else if(toBeModified.Contains("#,##0"))
                            {
                                Regex regexNum = new Regex("#,##0");
                                string replaceWith = "#,##0." + String.Empty.PadRight(garretraFormat.Decimal, '0');
                                toBeModified = regexNum.Replace(toBeReturned.ToString(),  replaceWith);
                            }
                            else if(toBeModified.Contains("0%"))
                            {
                                Regex regexPct = new Regex("0%");
                                string replaceWith = String.Format("0.{0}%", String.Empty.PadRight(garretraFormat.Decimal, '0'));
                                toBeModified = regexPct.Replace(toBeReturned.ToString(), replaceWith);
                            }

                        }
                        toBeReturned = new StringBuilder(toBeModified);

                        
                    }
                    //catch all if nothing else comes up
                    if (toBeReturned.Length == 0)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("The GARRETRA format {0} does not have an associated Excel format.", garretraFormat.ToString()));
                        switch (builtin.ColumnType)
                        {
                            case ColumnType.Date:
                                toBeReturned.Append("m/d/yyyy");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("The GARRETRA format {0} was not found in our static list; therefore, we will map it to a generic Excel format.", garretraFormat.ToString()));
            }

            return toBeReturned.ToString();
        }

        private static void InsertCharacterOneOrMoreTimes(ref StringBuilder str, int start, int count, char value)
        {
            for (int j = start; j < start + count; j++)
            {
                str.Insert(j, value);
            }
        }
        
        private static string GetLocaleSpecificDateFormat(GARRETRAFormat internationalFormat)
        {
            string garretraFormatNameRemainder = internationalFormat.Name.Remove(0,3);
            string garretraLang = null;
            CultureInfo cInfo = System.Globalization.CultureInfo.CurrentCulture;

            if (cultureToGARRETRALang.ContainsKey(cInfo.Name))
            {
                garretraLang = cultureToGARRETRALang[cInfo.Name];
            }
            else if (cultureToGARRETRALang.ContainsKey(cInfo.TwoLetterISOLanguageName))
            {
                garretraLang = cultureToGARRETRALang[cInfo.TwoLetterISOLanguageName];
            }
            if (garretraLang != null)
            {
                return garretraLang + garretraFormatNameRemainder;
            }
            return null;
        }

        private static CultureInfo GetCultureInfo(GARRETRAFormat format)
        {
            CultureInfo returnThis = null;
            string garretraLang = format.Name.Substring(0, 3);
            if (GARRETRALangToCulture.ContainsKey(garretraLang))
            {
                returnThis = new CultureInfo(GARRETRALangToCulture[garretraLang]);
            }
            else
            {
                List<string> tryThese = new List<string>(new string[] {
                    "JDATEMD",	//Japanese's month and day of month (GARRETRA 9)
		            "JDATEMDW",	//Japanese's month and day of month, R (GARRETRA 9)
		            "JDATEMNW",	//Japanese's Month by name and day of month (GARRETRA 9)
		            "JDATEMON",	//Japanese's month name, MJS (GARRETRA 9)
		            "JDATEQRW",	//Japanese's year and quarter, JQRR (GARRETRA 9)
		            "JDATEQTR",	//Japanese's quarter of the year (GARRETRA 9)
		            "JDATESEM",	//Japanese's semiyear (GARRETRA 9)
		            "JDATESMW",	//Japanese's Semiyearly<Label=Yyyysn">y (GARRETRA 9)
		            "JDATEWK",	//Japanese's week of the year (GARRETRA 9)
		            "JDATEYDW",	//Japanese's year and day of the year (GARRETRA 9)
		            "JDATEYM",	//Japanese's year and month (GARRETRA 9)
		            "JDATEYMD",	//Japanese's gyy-mm-dd (GARRETRA 9)
		            "JDATEYMW",	//Japanese's year and month, G (GARRETRA 9)
		            "JDATEYT",	//Japanese's year in which the emperor is enthroned and the year (GARRETRA 9)
		            "JDATEYTW",	//Japanese's year in which the emperor is enthroned and the year, G (GARRETRA 9)
		            "JNENGO",	//Japanese's imperial year and month (GARRETRA 9)
		            "JNENGOT",	//Japanese's imperial era name and year (GARRETRA 9)
		            "JNENGOTW",	//Japanese's name of year in which a new emperor is enthroned (GARRETRA 9)
		            "JNENGOW",	//Japanese's imperial year and month, G (GARRETRA 9)
		            "JTIMEH",	//Japanese's hour and meridiam (GARRETRA 9)
		            "JTIMEHM",	//Japanese's hour and minute (GARRETRA 9)
		            "JTIMEHMS",	//Japanese's hour, minute, and second (GARRETRA 9)
		            "JTIMEHW",	//Japanese's hour and minute, R (GARRETRA 9)
		            "JTIMEMW",	//Japanese's minute, R (GARRETRA 9)
		            "JTIMESW",	//Japanese's second, R (GARRETRA 9)
		            "YEN"	    //Japanese's yen (GARRETRA 9)
                    });
                if (tryThese.Contains(format.Name))
                {
                    returnThis = new CultureInfo("ja-JP");
                }
                else
                {
                    tryThese = new List<string>(new string[]{
		            "NLDATE",	//date
		            "NLDATEMN",	//Notation for month of the year
		            "NLDATEW",	//day of the week
		            "NLDATEWN",	//notation for day of week
		            "NLDATM",	//day and time
		            "NLDATMAP",	//day, month and year (formatted higher than 9.1)
		            "NLDATMTM",	//day, date, and month
		            "NLDATMW",	//day, month number and year
		            "NLMNY",	//payroll
		            "NLMNYI",	//payroll with negative numbers in white
		            "NLNUM",	//numeric
		            "NLNUMI",	//numeric, negative numbers in white
		            "NLPCT",
		            "NLPCTI",	//percentage with padding
		            "NLTIME",	//time in hours and minutes
		            "NLTIMAP",	//time in hours, minutes and seconds
                    });
                    if (tryThese.Contains(format.Name))
                    {
                        returnThis = CultureInfo.CurrentCulture;
                    }
                }
            }
            return returnThis;
        }

        private static bool IsInternationalFormat(GARRETRAFormat format)
        {
            List<string> tryThese = new List<string>();
            tryThese.AddRange(new string[] {
                "EURDFDD",	//Euro date, day of the month (GARRETRA 9)
                "EURDFDE",	//Euro date, in the form DD Month YYYY (GARRETRA 9)
                "EURDFDN",	//Euro date, day of the month (GARRETRA 9)
                "EURDFDT",	//Euro date, datetime (GARRETRA 9)
                "EURDFDWN",	//Euro date, day of week (GARRETRA 9)
                "EURDFMN",	//Euro date, month (GARRETRA 9)
                "EURDFMY",	//Euro date, month and year (GARRETRA 9)
                "EURDFWDX",	//Euro date, day of week (GARRETRA 9)
                "EURDFWKX"	//Euro date, week of year (GARRETRA 9)
                });
            return tryThese.Contains(format.Name);
        }


        /// <summary>
        /// This method will format an array of numeric values using an array of GARRETRA formats.
        /// </summary>
        /// <param name="values">The values as doubles to be formatted by the GARRETRA formats in the formats array.</param>
        /// <param name="formats">The array of GARRETRA formats to format the values.</param>
        /// <param name="ignoreExceptions">If true, then do not throw GARRETRAFormatException exceptions, just ignore problem values.</param>
        public string[,] FormatNumericValues(double[,] values, GARRETRAFormat[] formats, bool ignoreExceptions = false)
        {
            if (_garretraWS == null)
            {
                throw new InvalidOperationException("Must have access to a workspace to format or informat a value.");
            }
            return FormatNumericValues(_garretraWS.Utilities.FormatService, values, formats, ignoreExceptions);
        }

        /// <summary>
        /// This method will format an array of character values using an array of GARRETRA formats.
        /// </summary>
        /// <param name="values">The values as strings to be formatted by the GARRETRA formats in the formats array.</param>
        /// <param name="formats">The array of GARRETRA formats to format the values.</param>
        /// <param name="ignoreExceptions">If true, then do not throw GARRETRAFormatException exceptions, just ignore problem values.</param>
        public string[,] FormatCharacterValues(string[,] values, GARRETRAFormat[] formats, bool ignoreExceptions = false)
        {
            if (_garretraWS == null)
            {
                throw new InvalidOperationException("Must have access to a workspace to format or informat a value.");
            }
            return FormatCharacterValues(_garretraWS.Utilities.FormatService, values, formats, ignoreExceptions);
        }

        /// <summary>
        /// This method will informat an array of numeric values using an array of GARRETRA informats.
        /// </summary>
        /// <param name="inValues">The values as strings to be informated by the GARRETRA informats in the informats array.</param>
        /// <param name="informats">The array of GARRETRA informats to informat the values.</param>
        public double[,] InformatNumericValues(string[,] inValues, GARRETRAFormat[] informats)
        {
            if (_garretraWS == null)
            {
                throw new InvalidOperationException("Must have access to a workspace to format or informat a value.");
            }
            return InformatNumericValues(_garretraWS.Utilities.FormatService, inValues, informats);
        }

        /// <summary>
        /// This method will informat an array of character values using an array of GARRETRA informats.
        /// </summary>
        /// <param name="inValues">The values as strings to be informated by the GARRETRA informats in the informats array.</param>
        /// <param name="informats">The array of GARRETRA informats to informat the values.</param>
        public string[,] InformatCharacterValues(string[,] inValues, GARRETRAFormat[] informats)
        {
            if (_garretraWS == null)
            {
                throw new InvalidOperationException("Must have access to a workspace to format or informat a value.");
            }
            return InformatCharacterValues(_garretraWS.Utilities.FormatService, inValues, informats);
        }
    }
}
