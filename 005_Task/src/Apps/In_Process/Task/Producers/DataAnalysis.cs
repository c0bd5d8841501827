/*
 * Turns an XML analysis request into one job description per data Source and later reshapes what
 * those jobs return. Setup methods read the request and resolve each Source to a dataset, through
 * a ServerBinding for ODAnalysisData or DataUtilities.GetDataset otherwise, wrapped in a DataInfo.
 * The matching Prepare method has a code getter assemble program text (prologue, library setup,
 * optional data preparation, procedure, cleanup, epilogue) and packs it with server, library,
 * request id and post-step keys into a NameValueCollection. The Post methods named in those keys
 * rewrite type, result and png entries in place; the logger is the only shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using log4net;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Format;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Task.Producers
{
    ///<exclude/>
    [CompassLogger]
    internal static class DataAnalysis
    {        
        /// <summary>
        /// Class-wide log4net logger used by every setup and post method for entry, exit, error and
        /// output-path messages; it is readonly and is assigned only once, in the static
        /// constructor.
        /// </summary>
        private static readonly ILog s_Logger;

        /// <summary>
        /// Runs once, before the first member of the class is used, so the logger exists before any
        /// setup or post method writes to it. The logger is fetched before
        /// CompassFileAppender.InitLog4Net is called; if that call throws, type initialization
        /// fails and every later use of the class throws TypeInitializationException.
        /// </summary>
        static DataAnalysis()
        {
            s_Logger = LogManager.GetLogger(typeof(DataAnalysis));
            CompassFileAppender.InitLog4Net();
        }

        #region Request Setup
        /// <summary>
        /// Builds the combined job list for an automatic analysis by running Summary and then
        /// Counts over the same request string. Both calls are evaluated while building the Concat
        /// arguments, so Summary has finished, parsing the XML once, before Counts parses it again;
        /// if Summary throws, Counts never runs. The result keeps order: all summary jobs, one per
        /// Source, then all count jobs, one per Source.
        /// </summary>
        private static Collection<NameValueCollection> AutoAnalyze(string request)
        {
            var collection = new Collection<NameValueCollection>();

            var plist = Summary(request).Concat(Counts(request));

            // Copies the deferred Concat sequence into a Collection so the caller receives a
            // materialized list.
            foreach (var p in plist)
            {
                collection.Add(p);
            }

            return collection;
        }

        /// <summary>
        /// Produces one summary job per Source element in the request. Column is optional here:
        /// without it the column name stays empty and the format stays the default, and no check
        /// rejects the empty name, unlike Frequencies and DistinctValues. Failures in parsing,
        /// lookup or code generation are logged and rethrown, so the caller gets the complete list
        /// or an exception, never a partial list.
        /// </summary>
        private static Collection<NameValueCollection> Summary(string request)
        {
            s_Logger.Debug("Summary Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                // XElement.Load throws XmlException on malformed text; it passes through the catch
                // below, is logged under Summary and is rethrown.
                var xrequest = XElement.Load(new StringReader(request));

                var xcolumn = xrequest.Element("Column");
                // The default format is GARRETRAFormatter.DefaultNumericFormat turned into text; a
                // Format attribute on Column replaces it verbatim, and the result reaches the
                // summary template unchanged as its last argument.
                var xattrformat = GARRETRAFormatter.DefaultNumericFormat;
                var format = xattrformat.ToString();
                string columnName = string.Empty;
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnName = xcolumn.Attribute("Name").Value;

                    var xattrcolumnformat = xcolumn.Attribute("Format");
                    if (xattrcolumnformat != null)
                        format = xcolumn.Attribute("Format").Value;
                }

                // The request Id is optional; when absent every job gets an empty ReturnData value
                // rather than null.
                var requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                // Data must exist: without it the foreach throws NullReferenceException, which is
                // logged and rethrown. A Data element with no Source children yields an empty
                // collection without error.
                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    // LibraryType defaults to UserLibrary. When present it goes through
                    // Enum.Parse, which here is case-sensitive and throws ArgumentException for a
                    // name that is not an eLibraryTypes member, aborting the whole request rather
                    // than only this Source.
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    // Password, Where and SortBy stay null when the attribute is absent, so
                    // DataInfo receives null rather than an empty string for a missing value.
                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    // ODAnalysisData sources name a server and a dataset directly; both Server and
                    // Name attributes are required and a missing one throws
                    // NullReferenceException. The binding is disposed when the using block ends,
                    // so the dataset is fetched and the job prepared while it is still open;
                    // continue then skips the generic lookup below.
                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        // Uses as, so a session service of another type leaves directoryService
                        // null and the Broker access on the next line throws
                        // NullReferenceException.
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareSummary(requestid, datainfo, columnName, format);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    // Every other library type is resolved from the whole Source element by
                    // DataUtilities.GetDataset, then wrapped and prepared exactly as in the branch
                    // above.
                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareSummary(requestid, scrdatainfo, columnName, format);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                    
                }
            }
            catch(Exception ex)
            {
                s_Logger.Error("Summary", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Summary Exited");
            }

            return collection;
        }

        /// <summary>
        /// Produces one count job per Source, the kind of count taken from CountType. Parsing and
        /// source resolution follow Summary; the differences are that Column needs both Name and
        /// VarNum, and that an unrecognized count type still yields a job, with empty code, because
        /// PrepareCounts leaves the code empty for names outside its switch.
        /// </summary>
        private static Collection<NameValueCollection> Counts(string request)
        {
            s_Logger.Debug("Counts Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));
                
                string columnname = null;
                string varnum = string.Empty;
                // Count type defaults to Distinct. When CountType is present its Name attribute is
                // required; PrepareCounts matches the value case-sensitively against Distinct,
                // NMiss and N.
                var type = "Distinct";
                var xtype = xrequest.Element("CountType");
                if (xtype != null)
                    type = xtype.Attribute("Name").Value;

                // When Column is present both Name and VarNum are read without null checks, so
                // either one missing throws NullReferenceException. Without Column the name stays
                // null and varnum empty; varnum becomes the suffix of the result column, so VarNum
                // 3 gives N3.
                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    columnname = xcolumn.Attribute("Name").Value;
                    varnum = xcolumn.Attribute("VarNum").Value;
                }                

                var requestid = string.Empty;
                var xrequestid = xrequest.Attribute("Id");
                if (xrequestid != null)
                    requestid = xrequestid.Value;

                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    // Same per-Source split as in Summary: the binding branch and the generic
                    // branch differ only in how the dataset is obtained, and both call
                    // PrepareCounts with the same count type, column and varnum.
                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareCounts(requestid, datainfo, type, columnname, varnum);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareCounts(requestid, scrdatainfo, type, columnname, varnum);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                    
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Counts", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Counts Exited");
            }
            
            return collection;
        }

        /// <summary>
        /// Reports whether the Source names a server known to the broker root and a library on that
        /// server: true only when Server and Library attributes both exist and both lookups yield
        /// objects of type Server and Library. A missing attribute, an unknown name or a result of
        /// another type gives false. directoryService is dereferenced whenever Server is present,
        /// so it must not be null then.
        /// </summary>
        private static bool AssignLibrary(XElement xsource )
        {
            var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
            if (xsource.Attribute("Server") != null)
            {
                var server = directoryService.Broker.Root.Servers.GetByName(xsource.Attribute("Server").Value) as Server;
                if ( server != null )
                {
                    if (xsource.Attribute("Library") != null)
                    {
                        var library = server.Libraries.GetByName(xsource.Attribute("Library").Value) as Library;
                        if (library != null)
                            return true;
                    }
                }
            }

            return false;
        }

        private static Collection<NameValueCollection> Frequencies(string request)
        {
            s_Logger.Debug("Frequencies Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));

                string columnname = null;
                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnname = xcolumn.Attribute("Name").Value;
                }

                // Thrown inside the try, so it is logged under Frequencies and rethrown like any
                // other failure.
                if (string.IsNullOrEmpty(columnname))
                    throw new InvalidOperationException("Column not specified.");

                string requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                // Each Source, whatever its library type, yields exactly one job, and jobs appear
                // in the order of the Source elements.
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);                                
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareFrequencies( requestid, datainfo, columnname );
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareFrequencies( requestid, scrdatainfo, columnname );
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                        
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Frequencies", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Frequencies Exited");
            }

            return collection;
        }
        
        /// <summary>
        /// Produces one distinct-values job per Source for the required column; parsing, source
        /// resolution and error handling match Frequencies, and only the Prepare call differs.
        /// </summary>
        private static Collection<NameValueCollection> DistinctValues(string request)
        {
            s_Logger.Debug("DistinctValues Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));

                string columnname = null;
                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnname = xcolumn.Attribute("Name").Value;
                }

                if (string.IsNullOrEmpty(columnname))
                    throw new InvalidOperationException("Column not specified.");

                string requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                // As in the other setup methods, a Source that fails to resolve stops the loop,
                // and jobs already prepared for earlier Sources are discarded with the exception.
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareDistinctValues(requestid, datainfo, columnname);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareDistinctValues(requestid, scrdatainfo, columnname);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                        
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("DistinctValues", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("DistinctValues Exited");
            }

            return collection;
        }

        /// <summary>
        /// Produces one top-25 distinct values job per Source. Besides the required column name it
        /// reads an optional Label, which only affects the title text placed in the generated code.
        /// </summary>
        private static Collection<NameValueCollection> Top25DistinctValues(string request)
        {
            s_Logger.Debug("Top25DistinctValues Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));
                
                string columnname = null;
                string columnlabel = null;
                string nameorlabel = null;

                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnname = xcolumn.Attribute("Name").Value;

                    var xattrcolumnlabel = xcolumn.Attribute("Label");
                    if (xattrcolumnlabel != null)
                        columnlabel = xcolumn.Attribute("Label").Value;
                }

                if (string.IsNullOrEmpty(columnname))
                    throw new InvalidOperationException("Column not specified.");

                // The display name falls back to the column name when Label is missing or empty:
                // Name AGE with no Label gives AGE, while Name AGE with Label Age in years gives
                // the label text.
                nameorlabel = string.IsNullOrEmpty(columnlabel) ? columnname : columnlabel;

                var requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareTop25DistinctValues(requestid, datainfo, columnname, nameorlabel);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareTop25DistinctValues(requestid, scrdatainfo, columnname, nameorlabel);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                        
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Top25DistinctValues", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Top25DistinctValues Exited");
            }

            return collection;
        }

        /// <summary>
        /// Produces one frequency chart job per Source. Unlike Top25DistinctValues, the raw Label,
        /// possibly null, is passed on, and GetFrequencyCode decides from it whether to add a LABEL
        /// statement; an optional SVG element switches to the SVG template.
        /// </summary>
        private static Collection<NameValueCollection> Frequency(string request)
        {
            s_Logger.Debug("Frequency Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));

                string columnname = null;
                string columnlabel = null;

                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnname = xattrcolumnname.Value;

                    var xattrcolumnlabel = xcolumn.Attribute("Label");
                    if (xattrcolumnlabel != null)
                        columnlabel = xattrcolumnlabel.Value;
                }

                if (string.IsNullOrEmpty(columnname))
                    throw new InvalidOperationException("Column not specified.");

                // SVG stays false when the element or its Value attribute is missing, and also
                // when Value does not parse: bool.TryParse accepts true or false in any letter
                // case and yields false for anything else, such as yes.
                var svg = false;
                var xsvg = xrequest.Element("SVG");
                if (xsvg != null)
                {
                    var xsvgvalue = xsvg.Attribute("Value");
                    if (xsvgvalue != null)
                        bool.TryParse(xsvgvalue.Value, out svg);
                }                

                var requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareFrequency(requestid, datainfo, columnname, columnlabel, svg);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareFrequency(requestid, scrdatainfo, columnname, columnlabel, svg);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                        
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Frequency", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Frequency Exited");
            }

            return collection;
        }

        /// <summary>
        /// Produces one distribution chart job per Source for the required column, with the same
        /// optional SVG switch as Frequency; no Label is read, and the missing-column message
        /// mentions Params.
        /// </summary>
        private static Collection<NameValueCollection> Distribution(string request)
        {
            s_Logger.Debug("Distribution Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));
                string columnname = null;
                var xcolumn = xrequest.Element("Column");
                if (xcolumn != null)
                {
                    var xattrcolumnname = xcolumn.Attribute("Name");
                    if (xattrcolumnname != null)
                        columnname = xattrcolumnname.Value;
                }

                if (string.IsNullOrEmpty(columnname))
                    throw new InvalidOperationException("Column not specified in Params.");

                var svg = false;
                var xsvg = xrequest.Element("SVG");
                if (xsvg != null)
                {
                    var xsvgvalue = xsvg.Attribute("Value");
                    if (xsvgvalue != null)
                        bool.TryParse(xsvg.Attribute("Value").Value, out svg);
                }

                var requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareDistribution(requestid, datainfo, columnname, svg);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset( xsource );
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareDistribution(requestid, scrdatainfo, columnname, svg);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                        
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Distribution", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Distribution Exited");
            }
            
            return collection;
        }

        /// <summary>
        /// Produces one scatter matrix job per Source over the columns listed under Columns. The
        /// column list is gathered and checked inside the Source loop, so it is rebuilt for every
        /// Source, and a request with no Source elements returns an empty list without checking the
        /// columns at all.
        /// </summary>
        private static Collection<NameValueCollection> ScatterMatrix(string request)
        {
            s_Logger.Debug("ScatterMatrix Entered");
            var collection = new Collection<NameValueCollection>();

            try
            {
                var xrequest = XElement.Load(new StringReader(request));

                // ColumnsType is fetched here but its Name attribute is read only inside the loop,
                // so a missing ColumnsType surfaces as NullReferenceException at the first Source.
                // Its value only feeds the job name, never the column selection.
                var xcolumnstype = xrequest.Element("ColumnsType");
                var xcolumns = xrequest.Element("Columns");

                var requestid = string.Empty;
                var xattrrequestid = xrequest.Attribute("Id");
                if (xattrrequestid != null)
                    requestid = xattrrequestid.Value;

                var xdata = xrequest.Element("Data");
                foreach (var xsource in xdata.Elements("Source"))
                {
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xsource.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xsource.Attribute("LibraryType").Value);

                    var dataid = string.Empty;
                    var xdataid = xsource.Attribute("Id");
                    if (xdataid != null)
                        dataid = xdataid.Value;

                    string password = null;
                    var xpassword = xsource.Attribute("Password");
                    if (xpassword != null)
                        password = xpassword.Value;

                    string where = null;
                    var xwhere = xsource.Attribute("Where");
                    if (xwhere != null)
                        where = xwhere.Value;

                    string sortby = null;
                    var xsortby = xsource.Attribute("SortBy");
                    if (xsortby != null)
                        sortby = xsortby.Value;


                    IEnumerable<string> columnlist = null;
                    var columntype = xcolumnstype.Attribute("Name").Value;

                    // Each Column child must carry a Name attribute. Names are gathered in an
                    // ArrayList and exposed through OfType<string>, a deferred sequence over that
                    // list, so the later Count and ElementAt calls walk it again each time.
                    if ( ( xcolumns != null ) && (xcolumns.Elements("Column").Count() > 0) )
                    {
                        ArrayList al = new ArrayList();
                        foreach( var xcol in xcolumns.Elements( "Column" ) )
                        {
                            al.Add( xcol.Attribute( "Name" ).Value );
                        }

                        columnlist = al.OfType<string>();
                    }

                    // Throws InvalidOperationException when Columns is missing or has no Column
                    // children, such as an empty <Columns/>; being inside the loop, it surfaces at
                    // the first Source.
                    if ((columnlist == null) || (columnlist.Count() == 0))
                        throw new InvalidOperationException("Columns were not specified or type is invalid.");

                    if (libtype == eLibraryTypes.ODAnalysisData)
                    {
                        var directoryService = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        using (ServerBinding serverbinding = new ServerBinding(xsource.Attribute("Server").Value, directoryService.Broker))
                        {
                            var dataset = serverbinding.GetUserDataset(xsource.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, password, where, sortby);
                            var pcollect = PrepareScatterMatrix(requestid, datainfo, columntype, columnlist);
                            foreach (var p in pcollect)
                            {
                                collection.Add(p);
                            }
                        }
                        continue;
                    }

                    var srcdataset = DataUtilities.GetDataset(xsource);
                    var scrdatainfo = new DataInfo(srcdataset, dataid, password, where, sortby);
                    var scrpcollect = PrepareScatterMatrix(requestid, scrdatainfo, columntype, columnlist);
                    foreach (var p in scrpcollect)
                    {
                        collection.Add(p);
                    }                    
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("ScatterMatrix", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("ScatterMatrix Exited");
            }

            return collection;
        }

        #endregion

        #region Post Process Completed
        /// <summary>
        /// Post step for count jobs: copies the input type to the output and, when the input data
        /// XML has a Source child, asks TaskUtilities.GetValues for the values and stores their
        /// text as result. Unlike the setup methods it does not rethrow; any failure, such as
        /// malformed data XML or a missing attribute, is only logged, and outputs written before
        /// the failure remain.
        /// </summary>
        private static void PostCounts(Manifest manifest)
        {
            s_Logger.Debug("PostCounts Entered");

            try
            {
                // Type is copied only when present, so an input without it leaves any existing
                // output type as it was.
                if (manifest.Input["type"] != null)
                    manifest.Output["type"] = manifest.Input["type"];

                // The input data entry must hold XML whose root has a Source child; a missing
                // entry makes StringReader throw ArgumentNullException, which the catch below
                // logs.
                var xcontact = XElement.Load(new StringReader(manifest.Input["data"]));
                var xs = xcontact.Element("Source");
                if (xs != null)
                {
                    // The trimmed dump is only built when debug logging is enabled, so the string
                    // work is skipped otherwise.
                    if (s_Logger.IsDebugEnabled)
                    {
                        var ds = xs.ToString();
                        // Drops the first character and the last two, which for an empty element
                        // strips the angle brackets and the slash: <Source Server="S1" /> becomes
                        // Source Server="S1" followed by a space.
                        ds = ds.Substring(1, ds.Length - 3);
                        s_Logger.DebugFormat("PostCounts Data {0}", ds);
                    }

                    // Server, Library and Name are mandatory here; a missing one throws
                    // NullReferenceException, which is logged and swallowed, so no result is
                    // written.
                    var s = xs.Attribute("Server").Value;
                    var lref = xs.Attribute("Library").Value;
                    var m = xs.Attribute("Name").Value;
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xs.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xs.Attribute("LibraryType").Value);

                    // A null from GetValues leaves result unset rather than writing an empty
                    // string.
                    var values = TaskUtilities.GetValues(manifest, s, lref, m, libtype);
                    if (values != null)
                    {
                        manifest.Output["result"] = values.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("PostCounts", ex);
            }
            finally
            {
                s_Logger.Debug("PostCounts Exited");
            }
        }

        /// <summary>
        /// Post step for summary jobs, named by the PostExecGARRETRA entry that PrepareSummary
        /// writes. Type is set to Statistics before anything else, so even a failing run leaves
        /// that type. The values are converted without a null check: a null from GetValues throws,
        /// the exception is logged and swallowed, and result stays unset.
        /// </summary>
        private static void PostSummary(Manifest manifest)
        {
            s_Logger.Debug("PostSummary Entered");

            try
            {
                manifest.Output["type"] = "Statistics";
                var xcontact = XElement.Load(new StringReader(manifest.Input["data"]));
                var xs = xcontact.Element("Source");
                if (xs != null)
                {
                    if (s_Logger.IsDebugEnabled)
                    {
                        var ds = xs.ToString();
                        ds = ds.Substring(1, ds.Length - 3);
                        s_Logger.DebugFormat("PostSubmit Data {0}", ds);
                    }

                    // Same mandatory Server, Library and Name attributes as in PostCounts, with
                    // LibraryType parsed the same case-sensitive way.
                    var s = xs.Attribute("Server").Value;
                    var lref = xs.Attribute("Library").Value;
                    var m = xs.Attribute("Name").Value;
                    var libtype = eLibraryTypes.UserLibrary;
                    if (xs.Attribute("LibraryType") != null)
                        libtype = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), xs.Attribute("LibraryType").Value);

                    var values = TaskUtilities.GetValues(manifest, s, lref, m, libtype);
                    manifest.Output["result"] = values.ToString();
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("PostSummary", ex);
            }
            finally
            {
                s_Logger.Debug("PostSummary Exited");
            }
        }

        /// <summary>
        /// Post step for frequencies jobs, named as PostMethod by PrepareFrequencies. It edits the
        /// job output in place: sets type, turns the procedure's XML file into a compact Output
        /// document under result, and cuts a comma-separated png list down to its first name. There
        /// is no try/catch, so a missing file or malformed XML propagates to the caller.
        /// </summary>
        private static void PostFrequencies(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostFrequencies Entered");
            jobOutput["type"] = "Frequencies";

            if (jobOutput["xml"] != null)
            {
                // Path.Combine throws ArgumentNullException if rootpath is absent while xml is
                // present; an xml value that is already a rooted path is returned as it stands,
                // ignoring rootpath.
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                // Flattens every data element under any output-body element into a child named
                // after its name attribute and holding its text: <data name="Mean">4.5</data>
                // becomes <Mean>4.5</Mean> inside <Output Producer="DataAnalysis"
                // Method="Frequencies">. A data element without name throws
                // NullReferenceException, and a name that is not a valid XML name, such as one
                // containing a space, throws XmlException.
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "Frequencies"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                // XDocument.ToString leaves out the declaration built above, so result holds only
                // the Output element text.
                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                // With a.png,b.png the entry becomes a.png; a single name without a comma is left
                // as it is. Empty segments count as parts, so a.png, also becomes a.png.
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostFrequencies PNG Files not in output");
            }

            s_Logger.Debug("PostFrequencies Exited");
        }

        /// <summary>
        /// Same reshaping as PostFrequencies for distinct-values jobs, with type and Method set to
        /// DistinctValues; the png trimming and the absence of exception handling are the same.
        /// </summary>
        private static void PostDistinctValues(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostDistinctValues Entered");
            jobOutput["type"] = "DistinctValues";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "DistinctValues"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostDistinctValues PNG Files not in output");
            }

            s_Logger.Debug("PostDistinctValues Exited");
        }

        /// <summary>
        /// Reshapes top-25 distinct values output the same way, with type and Method
        /// Top25DistinctValues; any png entry is left untouched because this method has no png
        /// step.
        /// </summary>
        private static void PostTop25DistinctValues(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostTop25DistinctValues Entered");
            jobOutput["type"] = "Top25DistinctValues";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "Top25DistinctValues"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            s_Logger.Debug("PostTop25DistinctValues Exited");
        }

        /// <summary>
        /// Reshapes output under type and Method FrequencyTable, including the png trimming; apart
        /// from these names it matches PostFrequencies step for step.
        /// </summary>
        private static void PostFrequencyTable(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostFrequencyTable Entered");
            jobOutput["type"] = "FrequencyTable";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "FrequencyTable"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostFrequencyTable PNG Files not in output");
            }

            s_Logger.Debug("PostFrequencyTable Exited");
        }

        /// <summary>
        /// Post step for frequency chart jobs, named as PostMethod by PrepareFrequency: type and
        /// Method are Frequency, and when the job listed several images only the first png name is
        /// kept.
        /// </summary>
        private static void PostFrequency(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostFrequency Entered");
            jobOutput["type"] = "Frequency";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "Frequency"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostFrequency PNG Files not in output");
            }

            s_Logger.Debug("PostFrequency Exited");
        }

        /// <summary>
        /// Post step for distribution chart jobs, named as PostMethod by PrepareDistribution;
        /// identical in shape to PostFrequency with Distribution as type and Method.
        /// </summary>
        private static void PostDistribution(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostDistribution Entered");
            jobOutput["type"] = "Distribution";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "Distribution"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostDistribution PNG Files not in output");
            }

            s_Logger.Debug("PostDistribution Exited");
        }

        /// <summary>
        /// Post step for scatter matrix jobs, named as PostMethod by PrepareScatterMatrix; sets
        /// type and Method to ScatterMatrix and keeps the first of several png names.
        /// </summary>
        private static void PostScatterMatrix(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostScatterMatrix Entered");
            jobOutput["type"] = "ScatterMatrix";

            if (jobOutput["xml"] != null)
            {
                var outputXmlFile = Path.Combine(jobOutput["rootpath"], jobOutput["xml"]);
                s_Logger.DebugFormat("Output {0}", outputXmlFile);

                var xdocodsoutput = XDocument.Load(outputXmlFile);
                var xmloutput = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("Output",
                                            new XAttribute("Producer", "DataAnalysis"),
                                            new XAttribute("Method", "ScatterMatrix"),
                                            from xe in xdocodsoutput.Descendants("output-body").Descendants("data").Cast<XElement>()
                                            select new XElement(xe.Attribute("name").Value, xe.Value)
                                            )
                                    );

                jobOutput["result"] = xmloutput.ToString();
            }

            if (jobOutput["png"] != null)
            {
                var imageoutputs = jobOutput["png"].Split(',');
                if (imageoutputs.Count() > 1)
                {
                    jobOutput["png"] = imageoutputs[0];
                }
            }
            else
            {
                s_Logger.Debug("PostDistribution PNG Files not in output");
            }

            s_Logger.Debug("PostScatterMatrix Exited");
        }
        #endregion

        #region Prepare
        /// <summary>
        /// Builds the single distinct-values job for one source. Output goes to a new member in the
        /// server's user library, named DR plus an upper-cased unique key. The user library's Name
        /// fills both library slots of GetOutputDataSource and is also handed to the code getter as
        /// the output library. PostMethod names PostDistinctValues.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareDistinctValues(string requestid, DataInfo datainfo, string column)
        {
            var outlibrefname = datainfo.dataset.Server.UserLibrary.Name;
            var outmemname = "DR" + Util.GetUniqueKey(10, true).ToUpper();
            var libref = datainfo.dataset.Library.Name;
            // The Data value describes the output data source built from the input dataset, the
            // Source Id and the generated output library and member.
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, outlibrefname, 
                                                            outlibrefname, outmemname);
            var code = GetDistinctValuesCode(datainfo, column, outlibrefname, outmemname);

            // Each job is a one-element array of key/value pairs. ReturnData carries the request
            // id, KeepCodeLog is the text True, and AddToInvoice lists two other keys of this
            // collection, Data and Column, as a comma-separated string.
            var nvctask = new[] { 
                new NameValueCollection {
                    { "Jobname", string.Format(Translate.DataAnalysis_DistinctValues, column) },
                    { "Server", datainfo.dataset.Server.Name },
                    { "Libraries", datainfo.dataset.Library.Name },
                    { "Code", code },
                    {"ReturnData", requestid},
                    { "KeepCodeLog", bool.TrueString },
                    { "PostMethod", "PostDistinctValues" },
                    { "Data", dataset },
                    { "Column", column },
                    { "AddToInvoice", "Data,Column"}
                }
             };

            return nvctask;
        }

        /// <summary>
        /// Builds the single frequencies job; the same as PrepareDistinctValues except for the job
        /// name text, the code getter and PostFrequencies as PostMethod, with output again in a
        /// DR-prefixed user library member.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareFrequencies(string requestid, DataInfo datainfo, string column)
        {
            var outlibrefname = datainfo.dataset.Server.UserLibrary.Name;
            var outmemname = "DR" + Util.GetUniqueKey(10, true).ToUpper();
            var libref = datainfo.dataset.Library.Name;
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, outlibrefname, 
                                                            outlibrefname, outmemname);
            var code = GetFrequenciesCode(datainfo, column, outlibrefname, outmemname);
           
            var nvctask = new[] { 
                new NameValueCollection {
                    { "Jobname", string.Format(Translate.DataAnalysis_Frequencies, column) },
                    { "Server", datainfo.dataset.Server.Name },
                    { "Libraries", datainfo.dataset.Library.Name },
                    { "Code", code },
                    {"ReturnData", requestid},
                    { "KeepCodeLog", bool.TrueString },
                    { "PostMethod", "PostFrequencies" },
                    { "Data", dataset },
                    { "Column", column },
                    { "AddToInvoice", "Data,Column"}
                }
             };
           
            return nvctask;
        }

        /// <summary>
        /// Builds the top-25 job. GetOutputDataSource receives empty output library, libref and
        /// member, and the code getter receives no output target at all. nameorlabel reaches only
        /// the title inside the code; the job name and Column key use the column name.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareTop25DistinctValues(string requestid, DataInfo datainfo, string column, string nameorlabel)
        {            
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, 
                                                            string.Empty, string.Empty, string.Empty);
            var code = GetTop25DistinctValuesCode(datainfo, column, nameorlabel);

            var nvctask = new[] { 
                new NameValueCollection {
                    { "Jobname", string.Format(Translate.DataAnalysis_Top25Distinct, column) },
                    { "Server", datainfo.dataset.Server.Name },
                    { "Libraries", datainfo.dataset.Library.Name },
                    { "Code", code },
                    {"ReturnData", requestid},
                    { "KeepCodeLog", bool.TrueString },
                    { "PostMethod", "PostTop25DistinctValues" },
                    { "Data", dataset },
                    { "Column", column },
                    { "AddToInvoice", "Data,Column"}
                }
             };

            return nvctask;
        }
        
        /// <summary>
        /// Builds the frequency chart job. A fresh name from TaskUtilities.GetImageName is passed
        /// into the code text as the image argument; output library and member are passed to
        /// GetOutputDataSource as empty strings.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareFrequency(string requestid, DataInfo datainfo, string column, string label, bool svg )
        {
            var image = TaskUtilities.GetImageName();
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, 
                                                            string.Empty, string.Empty, string.Empty);
            var code = GetFrequencyCode(datainfo, column, label, image, svg);
           
            var nvctask = new[] { 
                new NameValueCollection {
                    { "Jobname", string.Format(Translate.DataAnalysis_FrequencyChart, column) },
                    { "Server", datainfo.dataset.Server.Name },
                    { "Libraries", datainfo.dataset.Library.Name },
                    { "Code", code },
                    {"ReturnData", requestid},
                    { "KeepCodeLog", bool.TrueString },
                    { "PostMethod", "PostFrequency" },
                    { "Data", dataset },
                    { "Column", column },
                    { "AddToInvoice", "Data,Column"}
             }
            };
            
            return nvctask;
        }
        
        /// <summary>
        /// Builds the distribution chart job with the same shape as PrepareFrequency, but without
        /// any label handling.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareDistribution(string requestid, DataInfo datainfo, string column, bool svg)
        {
            var image = TaskUtilities.GetImageName();
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, 
                                                            string.Empty, string.Empty, string.Empty);
            var code = GetDistributionCode(datainfo, column, image, svg);

            var nvctask = new[] { 
                new NameValueCollection {
                    { "Jobname", string.Format(Translate.DataAnalysis_DistributionChart, column)}, 
                    { "Server", datainfo.dataset.Server.Name },
                    { "Libraries", datainfo.dataset.Library.Name },
                    { "Code", code },
                    {"ReturnData", requestid},
                    { "KeepCodeLog", bool.TrueString },
                    { "PostMethod", "PostDistribution" },
                    { "Data", dataset },
                    { "Column", column },
                    { "AddToInvoice", "Data,Column"}
                }
             };
            
            return nvctask;
        }
        
        /// <summary>
        /// Builds the scatter matrix job. columnstype appears only in the job name; the code is
        /// built from the explicit column list. There is no Column key, so AddToInvoice lists only
        /// Data.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareScatterMatrix(string requestid, DataInfo datainfo, string columnstype, IEnumerable<string> columns)
        {
            var image = TaskUtilities.GetImageName();
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, 
                                                            string.Empty, string.Empty, string.Empty);

            var code = GetScatterMatrixCode(datainfo, columns, image);

            var nvctask = new[] {
                                    new NameValueCollection {
                                        { "Jobname", string.Format(Translate.DataAnalysis_ScatterChart, columnstype)}, 
                                        { "Server", datainfo.dataset.Server.Name },
                                        { "Libraries", datainfo.dataset.Library.Name },
                                        { "Code", code },
                                        {"ReturnData", requestid},
                                        { "KeepCodeLog", bool.TrueString },
                                        { "PostMethod", "PostScatterMatrix" },
                                        { "Data", dataset },
                                        { "AddToInvoice", "Data"}
                                       }
                                };

            return nvctask;
        }
        
        /// <summary>
        /// Builds the summary job. Unlike the Prepare methods that use PostMethod, it gives the
        /// user library's Name and Libref separately to GetOutputDataSource, hands the Libref to
        /// the code getter, and names its post step through PostExecGARRETRA, a comma-separated
        /// string holding Task, this class's full name and PostSummary. It returns a Collection
        /// holding exactly one job.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareSummary(string requestid, DataInfo datainfo, string columnname, string format)
        {
            Collection<NameValueCollection> collprepare = new Collection<NameValueCollection>();
            var server = datainfo.dataset.Server.Name;
            var outlibrefname = datainfo.dataset.Server.UserLibrary.Name;
            var outlibref = datainfo.dataset.Server.UserLibrary.Libref;
            var uniquename = Util.GetUniqueKey(10, true).ToUpper();
            // Output member is DA followed by the upper-cased key from Util.GetUniqueKey; the same
            // prefix is used by PrepareCounts.
            var outmemname = string.Format("DA{0}", uniquename);
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, outlibrefname,
                                                            outlibref, outmemname);
            string code = GetSummaryCode(datainfo, columnname, format, outlibref, outmemname);

            var p = new NameValueCollection {
                            {"Jobname", string.Format(Translate.DataAnalysis_Summary, columnname)},  
                            {"Server", server},
                            {"Libraries", datainfo.dataset.Library.Name}, 
                            {"Code", code},
                            {"ReturnData", requestid},
                            {"KeepCodeLog", bool.TrueString},
                            {"Column", columnname},
                            {"Data", dataset},
                            {"PostExecGARRETRA", "Task,GARRETRA.EC.Task.Producers.DataAnalysis,PostSummary"},
                            {"AddToInvoice", "Column,Data"}
                        };

            collprepare.Add(p);

            return collprepare;
        }
        
        /// <summary>
        /// Builds the count job. It uses the same DA-prefixed output member and Libref as
        /// PrepareSummary, and additionally records the input library's Libref, the dataset Name
        /// and a Type such as NMissCounts. PostCounts is named through PostExecGARRETRA.
        /// </summary>
        private static IEnumerable<NameValueCollection> PrepareCounts(string requestid, DataInfo datainfo, string type, string columnname, string varnum)
        {
            var server = datainfo.dataset.Server.Name;
            var outlibrefname = datainfo.dataset.Server.UserLibrary.Name;
            var outlibref = datainfo.dataset.Server.UserLibrary.Libref;
            var uniquename = Util.GetUniqueKey(10, true).ToUpper();
            var outmemname = string.Format("DA{0}", uniquename);
            var dataset = TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, outlibrefname,
                                                            outlibref, outmemname);
            string code = string.Empty;
            // Case-sensitive choice of code getter: Distinct, NMiss and N each select their own.
            // Any other value, such as distinct in lower case, matches nothing and leaves code
            // empty, yet the job is still returned.
            switch (type)
            {
                case "Distinct":
                    code = GetDistinctCountsCode(datainfo, outlibref, outmemname, columnname, varnum);
                    break;
                case "NMiss":
                    code = GetNMissCountsCode(datainfo, outlibref, outmemname, columnname, varnum);
                    break;
                case "N":
                    code = GetNCountsCode(datainfo, outlibref, outmemname, columnname, varnum);
                    break;
            }

            // Type appends Counts to the type name, so N gives NCounts; Jobname formats the same
            // type together with the column name.
            NameValueCollection[] taskprepare = new[] {
                            new NameValueCollection {
                                {"Jobname", string.Format(Translate.DataAnalysis_Counts, type, columnname)},
                                {"Server", server},
                                {"Libraries", datainfo.dataset.Library.Name},  
                                {"Code", code},
                                {"ReturnData", requestid},
                                {"KeepCodeLog", bool.TrueString},
                                {"Libref", datainfo.dataset.Library.Libref},
                                {"Dataset", datainfo.dataset.Name},
                                {"Data", dataset},
                                {"Type", string.Format("{0}Counts", type)},
                                {"PostExecGARRETRA", "Task,GARRETRA.EC.Task.Producers.DataAnalysis,PostCounts"},
                                {"AddToInvoice", "Dataset,Libref,Data"}
                            }
                    };

            return taskprepare;
        }
        #endregion

        #region Code getters
        /// <summary>
        /// Assembles the frequencies program in a fixed order: prologue, Report and XML output
        /// setup, library assignment if any, optional data preparation, the frequencies template,
        /// optional cleanup and epilogue. The template is filled positionally with input library,
        /// input member, column, output library and output member as {0} to {4}, so a template
        /// change must keep that order.
        /// </summary>
        private static string GetFrequenciesCode(DataInfo datainfo, string column, string outlibref, string outmemname)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());
            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report | eODSDestinations.XML, eODSOptions.None));

            // The column name passes through GARRETRAValidLiteral before reaching the template;
            // the raw name is not inserted.
            var szcolumnname = UtilityFunctions.GARRETRAValidLiteral(column);
            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            string inlib = datainfo.dataset.Library.Libref;
            // The input member name, also made a valid literal, gets a pw= option when DataInfo
            // has a password: member SALES with password abc becomes SALES(pw=abc). An empty
            // Password attribute adds no option.
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            // When DataInfo returns preparation code, the program reads the library and member it
            // reports instead of the original dataset, replacing the pw= form built above, and the
            // preparation code is emitted before the procedure, framed by blank lines.
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            var sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.Frequencies);
            // AppendFormat throws FormatException if the template refers to an index beyond the
            // five arguments supplied here.
            taskcode.AppendFormat(sasprocedure, inlib, inmemname, szcolumnname, outlibref, outmemname);          
            taskcode.AppendLine();                     

            // Cleanup code, when DataInfo returns any, is emitted after the procedure and before
            // the epilogue, pairing with the preparation step above.
            string datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Assembles the distinct-values program; same order and the same five positional template
        /// arguments as GetFrequenciesCode, with the DistinctValues template.
        /// </summary>
        private static string GetDistinctValuesCode(DataInfo datainfo, string column, string outlibref, string outmemname)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());
            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report | eODSDestinations.XML, eODSOptions.None));

            var szcolumnname = UtilityFunctions.GARRETRAValidLiteral(column);
            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            var sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.DistinctValues);
            taskcode.AppendFormat(sasprocedure, inlib, inmemname, szcolumnname, outlibref, outmemname);  
            taskcode.AppendLine();      

            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Assembles the top-25 program with HTML instead of Report output. The template takes
        /// eight arguments: input library, input member, column, then five quoted localized texts
        /// as {3} to {7}: the title built from nameorlabel and the rank, frequency, percentage and
        /// cumulative percentage labels.
        /// </summary>
        private static string GetTop25DistinctValuesCode(DataInfo datainfo, string column, string nameorlabel)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());
            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.HTML | eODSDestinations.XML, eODSOptions.None));

            var szcolumnname = UtilityFunctions.GARRETRAValidLiteral(column);
            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            var sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.Top25DistinctValues);
            taskcode.AppendFormat(sasprocedure, 
                                    inlib, 
                                    inmemname, 
                                    szcolumnname,
                                    UtilityFunctions.QuoteString(string.Format(Translate.Top25DistinctValues_Code_Title_TopDistinctValuesFor, nameorlabel)),
                                    UtilityFunctions.QuoteString(Translate.Top25DistinctValues_Code_Label_Rank),
                                    UtilityFunctions.QuoteString(Translate.Top25DistinctValues_Code_Label_Frequency),
                                    UtilityFunctions.QuoteString(Translate.Top25DistinctValues_Code_Label_Percentage),
                                    UtilityFunctions.QuoteString(Translate.Top25DistinctValues_Code_Label_CumulativePercentage)
                                    );
            taskcode.AppendLine();

            string datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Assembles the frequency chart program. Unlike GetFrequenciesCode, output setup is
        /// emitted after data preparation and only for the non-SVG template; with SVG this method
        /// adds no GetODSCode line. Template arguments are input library, member, column, image
        /// name and the optional label statement.
        /// </summary>
        private static string GetFrequencyCode(DataInfo datainfo, string column, string label, string image, bool svg)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            var szcolumnname = UtilityFunctions.GARRETRAValidLiteral(column);
            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            // A LABEL statement is built only when no label was supplied (null, empty or
            // whitespace), labelling the column with its own quoted raw name: column AGE gives a
            // line break, four spaces, LABEL AGE= and the quoted AGE with a semicolon. With a
            // non-blank label this stays empty.
            string labelstatement = string.Empty;
            if (string.IsNullOrWhiteSpace(label))
                labelstatement = string.Format("\r\n    LABEL {0}={1};", szcolumnname, UtilityFunctions.QuoteString(column));

            var sasprocedure = string.Empty;
            if (!svg)
            {
                taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report | eODSDestinations.XML, eODSOptions.None));
                sasprocedure = TaskUtilities.GetGARRETRACode(eGARRETRATaskCodeTypes.Frequency);
            }
            else
                sasprocedure = TaskUtilities.GetGARRETRACode(eGARRETRATaskCodeTypes.FrequencySVG);

            taskcode.AppendFormat(sasprocedure, inlib, inmemname, szcolumnname, image, labelstatement);          
            taskcode.AppendLine();            
         
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Assembles the distribution chart program with the same steps as GetFrequencyCode minus
        /// label handling; the chosen template receives input library, member, column and image
        /// name as {0} to {3}.
        /// </summary>
        private static string GetDistributionCode(DataInfo datainfo, string column, string image, bool svg)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            var szcolumnname = UtilityFunctions.GARRETRAValidLiteral(column);
            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            var sasprocedure = string.Empty;
            if (!svg)
            {
                taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report | eODSDestinations.XML, eODSOptions.None));
                sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.Distribution);
            }
            else
                sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.DistributionSVG);

            taskcode.AppendFormat(sasprocedure, inlib, inmemname, szcolumnname, image);         
            taskcode.AppendLine();               
         
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();            
        }

        /// <summary>
        /// Assembles the scatter matrix program. The columns become a space-separated list of valid
        /// literals, and depending on the server's version text extra array-building code is
        /// generated and placed into the template along with a label macro reference. Unlike the
        /// other getters, output setup comes right after library assignment, before data
        /// preparation.
        /// </summary>
        private static string GetScatterMatrixCode(DataInfo datainfo, IEnumerable<string> columnlist, string image)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.HTML | eODSDestinations.XML, eODSOptions.None));
                                               
            string szcollist = string.Empty;
            // Joins names with single spaces and no trailing space: A, B and C give A B C once
            // each is made a valid literal. Count and ElementAt walk the sequence again on every
            // step, so work grows with the square of the column count.
            for (var c = 0; c < columnlist.Count(); c++)
            {
                szcollist += UtilityFunctions.GARRETRAValidLiteral(columnlist.ElementAt(c));
                if (c < (columnlist.Count() - 1))
                    szcollist += ' ';
            }

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            // Decides from the server's version text whether the workaround is emitted. It stays
            // on unless the first part is above 10, or the text is 9.x with x at least 3: 9.4 and
            // 11.0 turn it off, 9.2 and 9 keep it on. A part that is not an integer makes
            // Convert.ToInt32 throw FormatException, which reaches the setup method's catch.
            var serverparts = datainfo.dataset.Server.GARRETRAVersion.Split('.');
            var bgenerateworkaround = true;
            if (serverparts.Length > 0)
            {
                if ((Convert.ToInt32(serverparts[0]) > 10) ||
                   ((Convert.ToInt32(serverparts[0]) == 9) && (serverparts.Length > 1) && (Convert.ToInt32(serverparts[1]) >= 3)))
                {
                    bgenerateworkaround = false;
                }
            }

            // Builds numbered variables plus two arrays over them. For columns A and B: col1 and
            // col2 hold the names quoted by QuoteString with a single-quote character, coltype1
            // and coltype2 hold 0 when GARRETRAValidLiteral left the name unchanged and 1 when it
            // altered it, followed by ARRAY cols {*} $ col1 col2; and ARRAY coltypes {*} $
            // coltype1 coltype2;. The combined text fills the workaround template's placeholder.
            string sasarraycol = string.Empty;
            if ( bgenerateworkaround )
            {
                StringBuilder colslist = new StringBuilder();
                StringBuilder colstypelist = new StringBuilder();
                for (var c = 0; c < columnlist.Count(); c++)
                {
                    var colname = UtilityFunctions.QuoteString(columnlist.ElementAt(c), '\'');
                    var columnname = UtilityFunctions.GARRETRAValidLiteral(columnlist.ElementAt(c));
                    colslist.AppendFormat("    col{0} = {1};\r\n", (c + 1).ToString(), colname);
                    colstypelist.AppendFormat("    coltype{0} = {1};\r\n", (c + 1).ToString(), (columnname == columnlist.ElementAt(c) ) ? "0" : "1");
                }

                colslist.Append("    ARRAY cols {*} $");
                colstypelist.Append("    ARRAY coltypes {*} $");
                for (var c = 0; c < columnlist.Count(); c++)
                {
                    colslist.AppendFormat(" col{0}", (c + 1).ToString());
                    colstypelist.AppendFormat(" coltype{0}", (c + 1).ToString());
                }

                colslist.Append(";\r\n");
                colstypelist.Append(";\r\n");

                sasarraycol = TaskUtilities.GetGARRETRACode(eGARRETRATaskCodeTypes.ScatterMatrixPre93Workaround);
                sasarraycol = string.Format(sasarraycol, colslist.ToString() + colstypelist.ToString());
            }

            // Fills the scatter template with input library, member, the space-separated columns,
            // image name, the workaround text (empty when off) and, only with the workaround, a
            // line break followed by &labelstmt, as {0} to {5}.
            var sasscatterprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.ScatterMatrix);
            taskcode.AppendFormat(sasscatterprocedure, inlib, inmemname, szcollist, image,
                                  sasarraycol, ( bgenerateworkaround ) ? "\r\n    &labelstmt" : "" );
            taskcode.AppendLine();
                        
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }
            
            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Assembles the summary program with XML output only. The parameter named outlibrefname
        /// receives the user library's Libref from PrepareSummary. The template's argument order
        /// differs from the other getters: input library, input member, output library, output
        /// member, column, format.
        /// </summary>
        private static string GetSummaryCode(DataInfo datainfo, string column, string format, string outlibrefname, string outmemname)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));

            // The column parameter is overwritten with its valid-literal form, so the template and
            // every later line see only that form.
            column = UtilityFunctions.GARRETRAValidLiteral(column);

            var code = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(code))
                taskcode.AppendLine(code);

            // Builds libname <libref> BASE '<user library path>';. It is added unless the library
            // assignment text equals exactly this statement plus Environment.NewLine, so the same
            // statement is not emitted twice; any difference in spacing or letter case means it is
            // added again.
            var newaggregatelib = string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';", outlibrefname, datainfo.dataset.Server.UserLibrary.Path);
            if (code != newaggregatelib + Environment.NewLine)
                taskcode.AppendLine(newaggregatelib);

            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            // Data preparation is emitted after both library statements, so the prepared data can
            // be read through either library.
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            var sasprocedure = TaskUtilities.GetGARRETRACode( eGARRETRATaskCodeTypes.Summary);
            taskcode.AppendFormat(sasprocedure, inlib, inmemname, outlibrefname, outmemname, column, format);
            taskcode.AppendLine();
              
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// Builds a count-distinct program inline rather than from a template: a libname for the
        /// server's user library, a PROC SQL writing one aggregate row into the output member, and
        /// a PROC PRINT of it. For output L.DAX1, column AGE, VarNum 3 and input W.SALES the lines
        /// read CREATE TABLE L.DAX1 AS  SELECT, COUNT(DISTINCT AGE) as N3, FROM W.SALES;, QUIT;,
        /// then PROC PRINT DATA=L.DAX1  NOOBS, a lone semicolon and RUN;.
        /// </summary>
        private static string GetDistinctCountsCode(DataInfo datainfo, string outlibrefname, string outmemname, string columnname, string varnum)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));

            // Unlike the template getters, no GetLibraryAssignement output is added here; only the
            // user library's libname line, built from its Libref and Path, is emitted.
            taskcode.AppendLine(string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';", datainfo.dataset.Server.UserLibrary.Libref, datainfo.dataset.Server.UserLibrary.Path));
                
            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine("PROC SQL;");
            // AppendFormat adds no line break, so CREATE TABLE and SELECT share one line; FROM
            // shares its line with the closing semicolon, and PROC PRINT shares its line with
            // NOOBS.
            taskcode.AppendFormat("  CREATE TABLE {0}.{1} AS", outlibrefname, outmemname);
            taskcode.AppendLine("  SELECT");
            var column = UtilityFunctions.GARRETRAValidLiteral(columnname);
            // The result column is N followed by VarNum; with an empty VarNum it is just N.
            taskcode.AppendFormat("    COUNT(DISTINCT {0}) as N{1}", column, varnum);
            taskcode.AppendLine();
            taskcode.AppendFormat("  FROM {0}.{1}", inlib, inmemname);
            taskcode.AppendLine(";");
            taskcode.AppendLine("QUIT;");
            taskcode.AppendLine();
            taskcode.AppendFormat("PROC PRINT DATA={0}.{1}", outlibrefname, outmemname);
            taskcode.AppendLine("  NOOBS");
            taskcode.AppendLine(";");
            taskcode.AppendLine("RUN;");
            taskcode.AppendLine();
            
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// The same program as GetDistinctCountsCode with NMISS in place of COUNT(DISTINCT ...);
        /// the libname line, result column naming and PROC PRINT step are unchanged.
        /// </summary>
        private static string GetNMissCountsCode(DataInfo datainfo, string outlibrefname, string outmemname, string columnname, string varnum)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));

            taskcode.AppendLine(string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';", datainfo.dataset.Server.UserLibrary.Libref, datainfo.dataset.Server.UserLibrary.Path));
                
            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine("PROC SQL;");
            taskcode.AppendFormat("  CREATE TABLE {0}.{1} AS", outlibrefname, outmemname);
            taskcode.AppendLine("  SELECT");
            var column = UtilityFunctions.GARRETRAValidLiteral(columnname);
            // For column AGE and VarNum 2 this yields NMISS(AGE) as N2.
            taskcode.AppendFormat("    NMISS({0}) as N{1}", column, varnum);
            taskcode.AppendLine();
            taskcode.AppendFormat("  FROM {0}.{1}", inlib, inmemname);
            taskcode.AppendLine(";");
            taskcode.AppendLine("QUIT;");
            taskcode.AppendLine();
            taskcode.AppendFormat("PROC PRINT DATA={0}.{1}", outlibrefname, outmemname);
            taskcode.AppendLine("  NOOBS");
            taskcode.AppendLine(";");
            taskcode.AppendLine("RUN;");
            taskcode.AppendLine();
                            
            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        /// <summary>
        /// The same program again with N(...) as the aggregate; only the aggregate line differs
        /// from the other two count getters.
        /// </summary>
        private static string GetNCountsCode(DataInfo datainfo, string outlibrefname, string outmemname, string columnname, string varnum)
        {
            var taskcode = new StringBuilder();

            taskcode.AppendLine(TaskUtilities.GetPrologueCode());

            taskcode.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));

            taskcode.AppendLine(string.Format(CultureInfo.InvariantCulture,"libname {0} BASE '{1}';", datainfo.dataset.Server.UserLibrary.Libref, datainfo.dataset.Server.UserLibrary.Path));
                
            string inlib = datainfo.dataset.Library.Libref;
            string inmemname = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);
            if (!string.IsNullOrEmpty(datainfo.password))
                inmemname = string.Format("{0}(pw={1})", inmemname, datainfo.password);

            string inlibout = null, inmemnameout = null;
            string datapreparecode = datainfo.GetDataPrepareCode(out inlibout, out inmemnameout, true);
            if (!string.IsNullOrEmpty(datapreparecode))
            {
                inlib = inlibout;
                inmemname = inmemnameout;
                taskcode.AppendLine();
                taskcode.AppendLine(datapreparecode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine("PROC SQL;");
            taskcode.AppendFormat("  CREATE TABLE {0}.{1} AS", outlibrefname, outmemname);
            taskcode.AppendLine("  SELECT");
            var column = UtilityFunctions.GARRETRAValidLiteral(columnname);
            // For column AGE and VarNum 1 this yields N(AGE) as N1, so all three count kinds name
            // their result column the same way.
            taskcode.AppendFormat("    N({0}) as N{1}", column, varnum);
            taskcode.AppendLine();
            taskcode.AppendFormat("  FROM {0}.{1}", inlib, inmemname);
            taskcode.AppendLine(";");
            taskcode.AppendLine("QUIT;");
            taskcode.AppendLine();
            taskcode.AppendFormat("PROC PRINT DATA={0}.{1}", outlibrefname, outmemname);
            taskcode.AppendLine("  NOOBS");
            taskcode.AppendLine(";");
            taskcode.AppendLine("RUN;");
            taskcode.AppendLine();

            var datacleanupcode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(datacleanupcode))
            {
                taskcode.AppendLine();
                taskcode.AppendLine(datacleanupcode);
                taskcode.AppendLine();
            }

            taskcode.AppendLine(TaskUtilities.GetEpilogCode());

            return taskcode.ToString();
        }

        #endregion

        #region Column Filters
        /// <summary>
        /// Returns the names of dataset columns whose DataType matches the type named by
        /// columntype. The name is lower-cased and matched against character, currency, date,
        /// georef, numeric and time; any other name leaves ColumnType.Unknown, so only columns of
        /// unknown type are returned. A null columntype throws at ToLower.
        /// </summary>
        private static IEnumerable<string> GetColumnList(Dataset dataset, string columntype)
        {
            IEnumerable<string> columnslist = null;
            
            var datatype = ColumnType.Unknown;
            switch( columntype.ToLower() )
            {
                case "character":
                    datatype = ColumnType.Character;
                    break;
                case "currency":
                    datatype = ColumnType.Currency;
                    break;
                case "date":
                    datatype = ColumnType.Date;
                    break;
                case "georef":
                    datatype = ColumnType.GeoRef;
                    break;
                case "numeric":
                    datatype = ColumnType.Numeric;
                    break;
                case "time":
                    datatype = ColumnType.Time;
                    break;
            }
            
            // The query is deferred: dataset.Columns is read, and each entry cast to Column, only
            // when the caller enumerates the result, and again on every enumeration. An entry that
            // is not a Column throws InvalidCastException at that moment.
            columnslist = from column in dataset.Columns
                          where ((Column)column).DataType == datatype
                          select column.Name;

            return columnslist;
        }
        #endregion
    }
}
