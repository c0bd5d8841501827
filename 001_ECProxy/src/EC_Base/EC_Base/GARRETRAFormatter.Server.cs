using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GARRETRA.EC.Format
{
    /// <summary>
    /// The server half of GARRETRAFormatter: the format catalogue of the workspace, kept in a cache file,
    /// and the calls that format and informat values through the workspace's format service.
    /// </summary>
    public partial class GARRETRAFormatter
    {
        private delegate TOut[] ServiceCall<TIn, TOut>(string name, int width, int decimals, TIn[] values, out int[] returnCodes);

        /// <summary>
        /// Fills the server format and informat collections: from the cache file when the cache is not dirty
        /// and the file is there, otherwise from the format service of the workspace, saving them to the cache file.
        /// </summary>
        private void RetrieveServerFormats()
        {
            EventHandler<FormatEnumerationEventArgs> handler = FormatEnumeration;
            if (handler != null)
            {
                handler(this, new FormatEnumerationEventArgs(true));
            }
            try
            {
                if (string.IsNullOrEmpty(_cachePath))
                {   // no cache path set: the cache goes beside this assembly
                    _cachePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                string cacheFile = CacheFilePath;
                if (!_dirtyFlag && File.Exists(cacheFile))
                {
                    DeserializeServerFormats(cacheFile);
                }
                else
                {
                    ReadServerFormats(_garretraWS.Utilities.FormatService);
                    SerializeServerFormats(cacheFile);
                    _dirtyFlag = false;
                }
                _retrievedFormatsFromServer = true;
            }
            finally
            {
                if (handler != null)
                {
                    handler(this, new FormatEnumerationEventArgs(false));
                }
            }
        }

        private static void ReadServerFormats(IFormatService formatService)
        {
            string[] names;
            int[] types, implementations;
            int[,] attributes;
            formatService.ListFormats(out names, out types, out implementations, out attributes);

            _serverFormats = new GARRETRAFormatInfoCollection<GARRETRAFormatInfo>();
            _serverInformats = new GARRETRAFormatInfoCollection<GARRETRAInformatInfo>();
            List<string> ignore = new List<string>(FormatsToIgnore);
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i].ToUpper();
                bool isInformat = (SASIFType)types[i] == SASIFType.Informat;
                if (ignore.Contains(name) || (isInformat ? _serverInformats.Contains(name) : _serverFormats.Contains(name)))
                {
                    continue;
                }

                // the server gives names and widths; what it is for comes from the built-in list, when it knows the name
                GARRETRAFormatInfoBase builtin = null;
                if (isInformat ? BuiltinInformats.Contains(name) : BuiltinFormats.Contains(name))
                {
                    builtin = isInformat ? (GARRETRAFormatInfoBase)BuiltinInformats[name] : BuiltinFormats[name];
                }
                FormatCategory category;
                if ((GARRETRAImplType)implementations[i] == GARRETRAImplType.PROCFormat)
                {
                    category = FormatCategory.UserDefined;
                    builtin = null;
                }
                else if (builtin != null)
                {
                    category = builtin.Category;
                }
                else
                {
                    category = name.StartsWith("$") ? FormatCategory.Character : FormatCategory.Numeric;
                }
                string example = builtin != null ? builtin.Example : null;
                string description = builtin != null ? builtin.Description : null;
                string excelFormat = builtin != null ? builtin.ExcelFormat : null;

                if (isInformat)
                {
                    _serverInformats.Add(new GARRETRAInformatInfo(name, category, attributes[i, 0], attributes[i, 1], attributes[i, 2],
                        attributes[i, 3] != 0, attributes[i, 4], attributes[i, 5], attributes[i, 6], attributes[i, 7], example, description, excelFormat));
                }
                else
                {
                    _serverFormats.Add(new GARRETRAFormatInfo(name, category, attributes[i, 0], attributes[i, 1], attributes[i, 2],
                        attributes[i, 3] != 0, attributes[i, 4], attributes[i, 5], attributes[i, 6], attributes[i, 7], example, description, excelFormat));
                }
            }
            logger.InfoFormat("Retrieved {0} GARRETRA formats and {1} GARRETRA informats from the workspace.", _serverFormats.Count, _serverInformats.Count);
        }

        /// <summary>
        /// This method will format an array of numeric values, one column per format, with the given format service.
        /// </summary>
        /// <param name="formatService">The format service of a workspace.</param>
        /// <param name="values">The values as doubles, values[row, column], to be formatted by formats[column].</param>
        /// <param name="formats">The array of GARRETRA formats to format the values.</param>
        /// <param name="ignoreExceptions">If true, then do not throw GARRETRAFormatException exceptions, just ignore problem values.</param>
        public static string[,] FormatNumericValues(IFormatService formatService, double[,] values, GARRETRAFormat[] formats, bool ignoreExceptions)
        {
            return ApplyByColumn<double, string>(formatService.FormatNumbers, SASIFType.Format, values, formats, ignoreExceptions);
        }

        /// <summary>
        /// This method will format an array of character values, one column per format, with the given format service.
        /// </summary>
        public static string[,] FormatCharacterValues(IFormatService formatService, string[,] values, GARRETRAFormat[] formats, bool ignoreExceptions)
        {
            return ApplyByColumn<string, string>(formatService.FormatStrings, SASIFType.Format, values, formats, ignoreExceptions);
        }

        /// <summary>
        /// This method will informat an array of numeric values, one column per informat, with the given format service.
        /// </summary>
        public static double[,] InformatNumericValues(IFormatService formatService, string[,] inValues, GARRETRAFormat[] informats)
        {
            return ApplyByColumn<string, double>(formatService.InformatNumbers, SASIFType.Informat, inValues, informats, false);
        }

        /// <summary>
        /// This method will informat an array of character values, one column per informat, with the given format service.
        /// </summary>
        public static string[,] InformatCharacterValues(IFormatService formatService, string[,] inValues, GARRETRAFormat[] informats)
        {
            return ApplyByColumn<string, string>(formatService.InformatStrings, SASIFType.Informat, inValues, informats, false);
        }

        private static TOut[,] ApplyByColumn<TIn, TOut>(ServiceCall<TIn, TOut> call, SASIFType type, TIn[,] values, GARRETRAFormat[] formats, bool ignoreExceptions)
        {
            int rows = values.GetLength(0);
            int columns = values.GetLength(1);
            if (formats == null || formats.Length != columns)
            {
                throw new ArgumentException("One " + type.ToString().ToLower() + " is needed for each column of values.", "formats");
            }
            TOut[,] result = new TOut[rows, columns];
            for (int column = 0; column < columns; column++)
            {
                TIn[] columnValues = new TIn[rows];
                for (int row = 0; row < rows; row++)
                {
                    columnValues[row] = values[row, column];
                }
                int[] returnCodes;
                TOut[] done = call(formats[column].Name, formats[column].Width, formats[column].Decimal, columnValues, out returnCodes);
                for (int row = 0; row < rows; row++)
                {
                    if (returnCodes[row] != 0 && !ignoreExceptions)
                    {
                        throw new GARRETRAFormatException(string.Format("The {0} {1} could not be applied to the value '{2}' (row {3}, column {4}).",
                            type.ToString().ToLower(), formats[column], columnValues[row], row, column));
                    }
                    result[row, column] = done[row];
                }
            }
            return result;
        }
    }
}
