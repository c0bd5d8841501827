/*
 * Turns request strings into lists of job descriptions, each a NameValueCollection holding a
 * Jobname, the Server name, generated Code and often ReturnData, KeepCodeLog and Results entries.
 * Entry methods either read settings from an XML string (dataset, variables, options, and an Index
 * that is echoed back as ReturnData) or parse a repeat count, and then pass those values to a
 * builder. Each builder reads a template file from the temporary folder and fills it with
 * string.Format: slot 0 gets the prologue plus the ODS code from TaskUtilities, slot 1 the image
 * name, slot 2 the epilogue, and later slots the caller's values. Two entry methods format their
 * templates directly and use only slots 0 and 1. One entry method also reads rows through OLE DB
 * and returns them as XML text.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml;
using GARRETRA.EC.Utilities;
using System.Data;
using System.Data.OleDb;

namespace GARRETRA.EC.Task.Producers
{
    internal static class GARRETRATest
    {
        /// <summary>
        /// Parses the text as a 32-bit integer with Convert.ToInt32 and returns "True" or "False"
        /// from DateTime.IsLeapYear. Non-numeric text throws FormatException. A year outside 1 to
        /// 9999 throws ArgumentOutOfRangeException, and that includes the 0 that Convert returns
        /// for null.
        /// </summary>
        private static string IsLeapYear(string inData)
        {
            return DateTime.IsLeapYear(Convert.ToInt32(inData)).ToString();
        }

        /// <summary>
        /// Copied into the Server entry of every job that any builder or loop in this class
        /// creates, so changing it changes the target of all of them at once.
        /// </summary>
        private static String s_ServerName = "GARRETRAApp";

        /// <summary>
        /// Produces one surface-chart job from the Hat.garretra template and echoes the request's
        /// Index back as ReturnData.
        /// </summary>
        private static Collection<NameValueCollection> Hat3(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();

            string strIndex;

            XmlDocument xdDoc = new XmlDocument();
            // Malformed XML makes LoadXml throw; only the element lookups below are guarded.
            xdDoc.LoadXml(inData);

            // Takes the text of the first Index element anywhere in the document. If there is
            // none, or it has no child node, the exception is caught and "-1" is used, where the
            // other readers use "Unknown".
            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "-1"; }

            // The collection holds only this one job, so index 0 below always refers to it.
            // Setting a key through the indexer replaces any value the builder already stored
            // under that key.
            nvcData.Add(GraphBuilder("Surface Chart", Path.Combine(Path.GetTempPath(), "Hat.garretra")));
            nvcData[0]["ReturnData"] = strIndex;
            nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

            return nvcData;
        }

        /// <summary>
        /// Turns bar-chart options from XML into ten template values for GraphBuilderBarPreview1.
        /// Each option becomes either a ready-made line ending in \n or an empty string, so the
        /// template can place them all without conditions.
        /// </summary>
        private static Collection<NameValueCollection> BarChartPreview(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            XmlNodeList xnlTemp;
            string strDS;
            string strData = String.Empty;
            string strG = String.Empty;
            string strS = String.Empty;

            string strIndex, strShape, strBarType, strDiscrete, strOrder, strSumVar, strType;
            bool Horizontal;
            bool ThreeD;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            // A missing Index or DataSet becomes the text "Unknown", which is passed on unchanged.
            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            // Each ChartVars element adds its text followed by a space, so values A and B give "A
            // B ". These loops have no catch, so every matching element must have a child node or
            // the exception leaves the method.
            XmlNodeList xnlList = xdDoc.GetElementsByTagName("ChartVars");
            foreach (XmlNode xnNode in xnlList)
                strData = strData + xnNode.FirstChild.Value + " ";

            {
                XmlNodeList xnlVarList = xdDoc.GetElementsByTagName("GroupVar");
                // The GroupVar and SubgroupVar lists are built the same way. They stay empty when
                // no such element exists, and that drops the GROUP and SUBGROUP lines below.
                foreach (XmlNode xnIter in xnlVarList)
                    strG = strG + xnIter.FirstChild.Value + " ";

                {
                    XmlNodeList XnlIter2 = xdDoc.GetElementsByTagName("SubgroupVar");
                    foreach (XmlNode xnIter2 in XnlIter2)
                        strS = strS + xnIter2.FirstChild.Value + " ";

                    // The flag is set only for the exact text "true"; "True", "1" or a missing
                    // element all count as false.
                    try
                    { xnlTemp = xdDoc.GetElementsByTagName("Horizontal"); Horizontal = xnlTemp[0].FirstChild.Value == "true" ? true : false; }
                    catch { Horizontal = false; }
                    try
                    { xnlTemp = xdDoc.GetElementsByTagName("ThreeD"); ThreeD = xnlTemp[0].FirstChild.Value == "true" ? true : false; }
                    catch { ThreeD = false; }
                    // The two flags pick one of four bar types: Horizontal true with ThreeD false
                    // gives "HBAR", and both true gives "HBAR3D".
                    if (Horizontal) strBarType = ThreeD ? "HBAR3D" : "HBAR";
                    else strBarType = ThreeD ? "VBAR3D" : "VBAR";


                    try { xnlTemp = xdDoc.GetElementsByTagName("Discrete"); strDiscrete = xnlTemp[0].FirstChild.Value == "true" ? "DISCRETE\n" : ""; }
                    catch { strDiscrete = ""; }
                    // The Shape text goes into the line unchecked, so Shape "cylinder" becomes
                    // "SHAPE=cylinder\n".
                    try { xnlTemp = xdDoc.GetElementsByTagName("Shape"); strShape = "SHAPE=" + xnlTemp[0].FirstChild.Value + "\n"; }
                    catch { strShape = ""; }
                    try
                    {
                        xnlTemp = xdDoc.GetElementsByTagName("Order");
                        // Only the exact words Ascending or Descending produce a line. Any other
                        // value, or no element, leaves the order line empty.
                        switch (xnlTemp[0].FirstChild.Value)
                        {
                            case "Ascending": strOrder = "Ascending\n"; break;
                            case "Descending": strOrder = "Descending\n"; break;
                            default: strOrder = ""; break;
                        }
                    }
                    catch { strOrder = ""; }
                    try
                    {
                        xnlTemp = xdDoc.GetElementsByTagName("Length");
                        // "Sum" reuses the chart variables as the summed variable, so chart vars
                        // "A " give "SUMVAR=A \n" plus "TYPE=SUM\n". Every other case, including a
                        // missing Length element, falls back to TYPE=FREQ with no SUMVAR line.
                        switch (xnlTemp[0].FirstChild.Value)
                        {
                            case "Frequency": strSumVar = ""; strType = "TYPE=FREQ\n"; break;
                            case "Sum": strSumVar = "SUMVAR=" + strData + "\n"; strType = "TYPE=SUM\n"; break;
                            default: strSumVar = ""; strType = "TYPE=FREQ\n"; break;
                        }
                    }
                    catch { strSumVar = ""; strType = "TYPE=FREQ\n"; }


                    // A group list "G " yields "GROUP=G \n". An empty list yields nothing, which
                    // keeps the option out of the generated code.
                    string strGL =
                        strG != String.Empty ? "GROUP=" + strG + "\n" : String.Empty;
                    string strSG =
                        strS != String.Empty ? "SUBGROUP=" + strS + "\n" : String.Empty;

                    // The argument order fixes the template slots: 3 dataset, 4 chart vars, 5
                    // group, 6 subgroup, 7 shape, 8 bar type, 9 discrete, 10 order, 11 sumvar, 12
                    // type.
                    nvcData.Add(GraphBuilderBarPreview1("Bar Chart", Path.Combine(Path.GetTempPath(), "BarChartPreview1.garretra"), strDS, strData,
                        strGL, strSG, strShape, strBarType, strDiscrete, strOrder, strSumVar, strType));
                    // Replaces the fixed ReturnData text that the builder set.
                    nvcData[0]["ReturnData"] = strIndex;
                    nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

                    return nvcData;
                }
            }
        }

        /// <summary>
        /// Builds one kernel density job. The template gets the dataset in slot 3 and the
        /// space-joined UnivarVars list in slot 4, and slots 5 to 12 are empty strings.
        /// </summary>
        private static Collection<NameValueCollection> KdePreview(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strDS;
            string strUni = String.Empty;
            string strBi = String.Empty;
            string strBi1 = String.Empty;

            string strIndex;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            // Uses the same space-joined list form as the other readers, so each matching element
            // must have a child node.
            XmlNodeList xnlList = xdDoc.GetElementsByTagName("UnivarVars");
            foreach (XmlNode xnNode in xnlList)
                strUni = strUni + xnNode.FirstChild.Value + " ";

            {
                XmlNodeList xnlVarList = xdDoc.GetElementsByTagName("BivarVars");
                foreach (XmlNode xnIter in xnlVarList)
                    strBi = strBi + xnIter.FirstChild.Value + " ";

                // Reuses the bar-preview builder, which also adds the HTML and .png Results
                // entries.
                nvcData.Add(GraphBuilderBarPreview1("Kernel Density Estimator", Path.Combine(Path.GetTempPath(), "KdePreview.garretra"), strDS, strUni,
                    "", "", "", "", "", "", "", ""));
                nvcData[0]["ReturnData"] = strIndex;
                nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

                return nvcData;
            }
        }


        /// <summary>
        /// Builds one correlation-matrix preview job: the dataset fills template slot 3 and the
        /// space-joined AnalysisVars list fills slot 4.
        /// </summary>
        private static Collection<NameValueCollection> CorrMatrixPreview(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strDS;
            string strData = String.Empty;

            string strIndex;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            XmlNodeList xnlList = xdDoc.GetElementsByTagName("AnalysisVars");
            foreach (XmlNode xnNode in xnlList)
                strData = strData + xnNode.FirstChild.Value + " ";

            // KeepCodeLog is added after this call because GraphBuilder2 does not set it.
            nvcData.Add(GraphBuilder2("Corr Matrix",
                Path.Combine(Path.GetTempPath(), "CorrMatrixPreview.garretra"), strDS, strData, strIndex));
            nvcData[0]["ReturnData"] = strIndex;
            nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

            return nvcData;
        }

        /// <summary>
        /// Wraps caller-supplied code text in the Code.garretra template; the text lands in slot 3
        /// unchanged.
        /// </summary>
        private static Collection<NameValueCollection> Code(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strCode = String.Empty;

            string strIndex;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            // A missing or empty Code element gives empty code rather than an error.
            try { XmlNodeList xnlCode = xdDoc.GetElementsByTagName("Code"); strCode = xnlCode[0].FirstChild.Value; }
            catch { strCode = ""; }
            // The code text is passed as a format argument, not as the format string, so any
            // braces inside it are inserted literally.
            nvcData.Add(CodeBuilder1("GARRETRA Code",
                Path.Combine(Path.GetTempPath(), "Code.garretra"), strCode));
            nvcData[0]["ReturnData"] = strIndex;
            nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

            return nvcData;
        }


        /// <summary>
        /// Collects analysis, WITH and BY variables plus four correlation option lines and sends
        /// them to GraphBuilder3. That builder requests ODS code for the HTML, Report and PDF
        /// destinations.
        /// </summary>
        private static Collection<NameValueCollection> CorrMatrixRun(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strDS;
            string strData = String.Empty;
            string strCorr = String.Empty;
            string strFreq = String.Empty;

            string strIndex, strWith, strBy, strPearson, strHoeffding, strKendall, strSpearman;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            XmlNodeList xnlList = xdDoc.GetElementsByTagName("AnalysisVars");
            foreach (XmlNode xnNode in xnlList)
                strData = strData + xnNode.FirstChild.Value + " ";

            {
                // CorrelateVars and GroupVars build the WITH and BY lists. Both are optional, and
                // every matching element must have a child node.
                XmlNodeList xnlVarList = xdDoc.GetElementsByTagName("CorrelateVars");
                foreach (XmlNode xnIter in xnlVarList)
                    strCorr = strCorr + xnIter.FirstChild.Value + " ";

                {
                    XmlNodeList XnlIter2 = xdDoc.GetElementsByTagName("GroupVars");
                    foreach (XmlNode xnIter2 in XnlIter2)
                        strFreq = strFreq + xnIter2.FirstChild.Value + " ";

                    // Each correlation element's text is copied as-is with a newline added; a
                    // missing element gives an empty string.
                    try { XmlNodeList xnlCorr = xdDoc.GetElementsByTagName("Pearson"); strPearson = xnlCorr[0].FirstChild.Value + "\n"; }
                    catch { strPearson = ""; }
                    try { XmlNodeList xnlCorr = xdDoc.GetElementsByTagName("Hoeffding"); strHoeffding = xnlCorr[0].FirstChild.Value + "\n"; }
                    catch { strHoeffding = ""; }
                    try { XmlNodeList xnlCorr = xdDoc.GetElementsByTagName("Kendall"); strKendall = xnlCorr[0].FirstChild.Value + "\n"; }
                    catch { strKendall = ""; }
                    try { XmlNodeList xnlCorr = xdDoc.GetElementsByTagName("Spearman"); strSpearman = xnlCorr[0].FirstChild.Value + "\n"; }
                    catch { strSpearman = ""; }
                    
                    // Correlate vars "X Y " become "WITH X Y ;\n", and with no such elements the
                    // clause is left out.
                    string strW =
                        strCorr != String.Empty ? "WITH " + strCorr + ";\n" : String.Empty;
                    string strB =
                        strFreq != String.Empty ? "BY " + strFreq + ";\n" : String.Empty;

                    NameValueCollection nvcTemp = new NameValueCollection();
                    // The positional arguments fill template slots 3 dataset, 4 analysis vars, 5
                    // WITH clause, 6 BY clause, 7 Pearson, 8 Hoeffding, 9 Kendall and 10 Spearman.
                    nvcTemp = GraphBuilder3("Correlations", Path.Combine(Path.GetTempPath(), "CorrMatrixRun.garretra"), strDS, strData,
                        strW, strB, strPearson, strHoeffding, strKendall, strSpearman, strIndex);
                    nvcTemp["ReturnData"] = strIndex;
                    nvcTemp["KeepCodeLog"] = Boolean.TrueString;
                    nvcData.Add(nvcTemp);

                    return nvcData;
                }
            }
        }

        /// <summary>
        /// Ignores its input and reads up to ten rows of a fixed table through OLE DB. It returns
        /// them as XML in ReturnData, alongside a histogram job for a fixed dataset and column.
        /// </summary>
        private static Collection<NameValueCollection> DataTest(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();

            DataSet ds = new DataSet();
            // No Open call is needed: a data adapter opens a closed connection for Fill and closes
            // it again afterwards.
            OleDbConnection cn = new OleDbConnection("Provider=garretra.IOMProvider.9.2;User ID=YOUR_USER_ID;Password=YOUR_PASSWORD;GARRETRA Machine DNS Name=statserver.example;GARRETRA Port=8591;GARRETRA Protocol=2;");
            OleDbDataAdapter da = new OleDbDataAdapter();
            string strLib = "SASHELP";
            string strTable = "CLASS";
            // Builds "select * from SASHELP.CLASS". The rows land in a DataSet table named CLASS,
            // which the loop below looks up by that name.
            string strSQL = "select * from " + strLib + "." + strTable;
            int intStart = 0;
            int intMax = 10;

            da.SelectCommand = new OleDbCommand(strSQL, cn);
            // Fill skips intStart rows and keeps at most intMax, so the table can hold fewer than
            // ten rows.
            da.Fill(ds, intStart, intMax, strTable);

            StringWriter sw = new StringWriter();
            XmlTextWriter xmlText = new XmlTextWriter(sw);

            // The declaration goes straight to the StringWriter before the XML writer writes
            // anything, so it comes first in the text.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            xmlText.WriteStartElement(strTable);
            // The loop reads exactly intMax rows by index, so the query must return at least that
            // many or Rows throws IndexOutOfRangeException.
            for (int iRow = intStart; iRow < intMax; iRow++)
            {
                DataRow dr = ds.Tables[strTable].Rows[iRow];
                // Each row becomes an element named after its first column value, with every other
                // column as an attribute named after that column. First value v and a column C2
                // holding 14 give <v C2="14" />.
                xmlText.WriteStartElement(dr.ItemArray.GetValue(0).ToString());
                if (ds.Tables[strTable].Columns.Count > 1)
                {
                    for (int iCol = 1; iCol < ds.Tables[strTable].Columns.Count; iCol++)
                    {
                        DataColumn dc = ds.Tables[strTable].Columns[iCol];
                        xmlText.WriteAttributeString(dc.ColumnName, dr.ItemArray.GetValue(iCol).ToString());
                    }
                }
                xmlText.WriteEndElement();
            }
            xmlText.WriteEndElement();
            // The histogram job's ReturnData of "-1" is replaced by the XML text on the line
            // after.
            nvcData.Add(GraphBuilder2("Column Histogram",
                Path.Combine(Path.GetTempPath(), "ColumnHistogram.garretra"), @"SASHELP.CLASS", "AGE", "-1"));
            // sw holds the declaration and all the row elements, and the caller receives them as
            // one string.
            nvcData[0]["ReturnData"] = sw.ToString();

            return nvcData;
        }

        /// <summary>
        /// Reads the dataset and column and builds one job from the ColumnHistogram.garretra
        /// template through GraphBuilder2b. That builder sets ReturnData to the Index and
        /// KeepCodeLog to true itself, so nothing is added here.
        /// </summary>
        private static Collection<NameValueCollection> ColumnHistogram(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strColumn;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try { XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Column"); strColumn = xnlCol[0].FirstChild.Value; }
            catch { strColumn = "Unknown"; }

            nvcData.Add(GraphBuilder2b("Column One Way Frequency Table",
                Path.Combine(Path.GetTempPath(), "ColumnHistogram.garretra"), strDS, strColumn, strIndex));

            return nvcData;
        }

        /// <summary>
        /// Picks the template by task number as "TE" plus the number, so TaskNumber 3 selects
        /// TE3.garretra and a missing number selects TE0.garretra.
        /// </summary>
        private static Collection<NameValueCollection> TaskExplorerTask(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strNum, strColumn;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try { XmlNodeList xnlNum = xdDoc.GetElementsByTagName("TaskNumber"); strNum = xnlNum[0].FirstChild.Value; }
            catch { strNum = "0"; }
            // Column defaults to an empty string here rather than "Unknown".
            try { XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Column"); strColumn = xnlCol[0].FirstChild.Value; }
            catch { strColumn = ""; }

            NameValueCollection nvcCollection = new NameValueCollection();
            // TaskBuilder1 sets ReturnData to the Index and adds the HTML and .png Results;
            // KeepCodeLog is added afterwards.
            nvcCollection = TaskBuilder1("Task Explorer Task",
               Path.Combine(Path.GetTempPath(), "TE" + strNum + ".garretra"), strDS, strColumn, strIndex);
            nvcCollection["KeepCodeLog"] = Boolean.TrueString;

            nvcData.Add(nvcCollection);

            return nvcData;
        }

        /// <summary>
        /// Follows the same steps as ColumnHistogram and differs only in the template file it
        /// reads.
        /// </summary>
        private static Collection<NameValueCollection> ColumnOneWayFreq(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strColumn;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try { XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Column"); strColumn = xnlCol[0].FirstChild.Value; }
            catch { strColumn = "Unknown"; }

            nvcData.Add(GraphBuilder2b("Column One Way Frequency Table",
                Path.Combine(Path.GetTempPath(), "ColumnOneWayFreq.garretra"), strDS, strColumn, strIndex));

            return nvcData;
        }

        /// <summary>
        /// Follows the same steps again with the ColumnOneWayFreqTable.garretra template.
        /// </summary>
        private static Collection<NameValueCollection> ColumnOneWayFreqTable(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strColumn;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try { XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Column"); strColumn = xnlCol[0].FirstChild.Value; }
            catch { strColumn = "Unknown"; }

            nvcData.Add(GraphBuilder2b("Column One Way Frequency Table",
                Path.Combine(Path.GetTempPath(), "ColumnOneWayFreqTable.garretra"), strDS, strColumn, strIndex));

            return nvcData;
        }

        /// <summary>
        /// Builds a scatter-matrix job from the same template as the correlation preview, with the
        /// column list in slot 4.
        /// </summary>
        private static Collection<NameValueCollection> ColumnsScatterMatrix(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strCols;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try 
            { 
                XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Columns"); 
                strCols = xnlCol[0].FirstChild.Value;
                // A single column name has no space, so it is paired with itself: "X" becomes "X;
                // with X". A list such as "X Y" passes unchanged, and a missing element gives
                // "Unknown", which is not paired.
                if (!strCols.Contains(" ")) strCols = strCols + "; with " + strCols;
            }
            catch { strCols = "Unknown"; }

            nvcData.Add(GraphBuilder2("Scatter Matrix",
                Path.Combine(Path.GetTempPath(), "CorrMatrixPreview.garretra"), strDS, strCols, strIndex));

            return nvcData;
        }

        /// <summary>
        /// Builds a summary statistics job through StatBuilder, which adds only the HTML Results
        /// entry. The Index then replaces the builder's fixed ReturnData.
        /// </summary>
        private static Collection<NameValueCollection> ColumnSumStats(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            string strIndex, strDS, strCol;

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.LoadXml(inData);

            try { XmlNodeList xnlIndex = xdDoc.GetElementsByTagName("Index"); strIndex = xnlIndex[0].FirstChild.Value; }
            catch { strIndex = "Unknown"; }
            try { XmlNodeList xnlDataSet = xdDoc.GetElementsByTagName("DataSet"); strDS = xnlDataSet[0].FirstChild.Value; }
            catch { strDS = "Unknown"; }
            try { XmlNodeList xnlCol = xdDoc.GetElementsByTagName("Column"); strCol = xnlCol[0].FirstChild.Value; }
            catch { strCol = "Unknown"; }

            nvcData.Add(StatBuilder("Column Summary Statistics",
                Path.Combine(Path.GetTempPath(), "ColumnSumStats.garretra"), strDS, strCol));
            nvcData[0]["ReturnData"] = strIndex;
            nvcData[0]["KeepCodeLog"] = Boolean.TrueString;

            return nvcData;
        }
        /// <summary>
        /// Parses a repeat count and adds six chart jobs per repetition, each from its own
        /// template. "2" gives twelve jobs: bar, block, pie, radar, area and surface, twice.
        /// </summary>
        private static Collection<NameValueCollection> GraphTest(string inData)
        {
            // Non-numeric text throws FormatException, and zero or a negative count skips the loop
            // and returns an empty collection.
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();

            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                // Each call rereads its template file and calls GetImageName again.
                nvcData.Add(GraphBuilder("Bar Chart",
                    Path.Combine(Path.GetTempPath(), "GraphTest.garretra")));
                nvcData.Add(GraphBuilder("Block Chart",
                    Path.Combine(Path.GetTempPath(), "GraphTest2.garretra")));
                nvcData.Add(GraphBuilder("Pie Chart",
                    Path.Combine(Path.GetTempPath(), "GraphTest3.garretra")));
                nvcData.Add(GraphBuilder("Radar Chart",
                    Path.Combine(Path.GetTempPath(), "Radar.garretra")));
                nvcData.Add(GraphBuilder("Area Chart",
                    Path.Combine(Path.GetTempPath(), "Area.garretra")));
                nvcData.Add(GraphBuilder("Surface Chart",
                    Path.Combine(Path.GetTempPath(), "Hat.garretra")));
            }

            return nvcData;
        }

        /// <summary>
        /// Repeats one summary statistics job count times; the template is read once before the
        /// loop and reused for every copy.
        /// </summary>
        private static Collection<NameValueCollection> SummaryStat(string inData)
        {
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();

            string strCode = File.ReadAllText(Path.Combine(Path.GetTempPath(), "SummaryStat.garretra"));

            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                NameValueCollection nvcTemp = new NameValueCollection();
                // This template has only two slots. Slot 0 gets the prologue plus ODS code
                // requested for HTML | Report in a single call, and slot 1 gets the epilogue,
                // whereas in the builders slot 1 is the image name.
                nvcTemp["Code"] =
                    string.Format(CultureInfo.InvariantCulture, strCode,
                    new object[] { TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML | eODSDestinations.Report, eODSOptions.None),
                    TaskUtilities.GetEpilogCode()
                    });
                nvcTemp["Jobname"] = "Summary Statistics";
                nvcTemp["Server"] = s_ServerName;
                nvcTemp["ReturnData"] = "Demo of Stat";
                // Unlike most jobs here, this one sets KeepCodeLog to false.
                nvcTemp["KeepCodeLog"] = Boolean.FalseString;
                nvcData.Add(nvcTemp);
            }
            return nvcData;
        }

        /// <summary>
        /// Follows the same pattern as SummaryStat with the Dist.garretra template and HTML output
        /// only; no KeepCodeLog entry is set.
        /// </summary>
        private static Collection<NameValueCollection> Distribution(string inData)
        {
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();

            string strCode = File.ReadAllText(Path.Combine(Path.GetTempPath(), "Dist.garretra"));

            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                NameValueCollection nvcTemp = new NameValueCollection();
                nvcTemp["Code"] =
                    string.Format(CultureInfo.InvariantCulture, strCode,
                    new object[] { TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                    TaskUtilities.GetEpilogCode()
                    });
                nvcTemp["Jobname"] = "Distribution";
                nvcTemp["Server"] = s_ServerName;
                nvcTemp["ReturnData"] = "Demo of Dist";
                nvcData.Add(nvcTemp);
            }
            return nvcData;
        }

        /// <summary>
        /// Returns count copies of the surface-chart job, so "3" gives three jobs, each built by a
        /// separate GraphBuilder call.
        /// </summary>
        private static Collection<NameValueCollection> Hat(string inData)
        {
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                    nvcData.Add(GraphBuilder("Surface Chart",
                        Path.Combine(Path.GetTempPath(), "Hat.garretra")));
            }

            return nvcData;
        }

        /// <summary>
        /// Ignores its input and returns one surface-chart job with ReturnData fixed to "-1" and no
        /// KeepCodeLog entry.
        /// </summary>
        private static Collection<NameValueCollection> Hat2(string inData)
        {
            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
                nvcData.Add(GraphBuilder("Surface Chart",
                    Path.Combine(Path.GetTempPath(), "Hat.garretra")));
                nvcData[0]["ReturnData"] = "-1";
            return nvcData;
        }

        /// <summary>
        /// Returns count copies of the radar chart job built from Radar.garretra.
        /// </summary>
        private static Collection<NameValueCollection> Radar(string inData)
        {
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                    nvcData.Add(GraphBuilder("Radar Chart",
                        Path.Combine(Path.GetTempPath(), "Radar.garretra")));
            }

            return nvcData;
        }

        /// <summary>
        /// Returns count copies of the area chart job built from Area.garretra.
        /// </summary>
        private static Collection<NameValueCollection> Area(string inData)
        {
            int intNumber = Int32.Parse(inData, CultureInfo.InvariantCulture);

            Collection<NameValueCollection> nvcData = new Collection<NameValueCollection>();
            for (int iiter = 0; iiter < intNumber; iiter++)
            {
                    nvcData.Add(GraphBuilder("Area Chart",
                        Path.Combine(Path.GetTempPath(), "Area.garretra")));
            }

            return nvcData;
        }

        /// <summary>
        /// Reads the whole template and fills slots 0 to 2. A missing file makes ReadAllText throw.
        /// Any higher {n} in the file, or any single literal brace, makes string.Format throw
        /// FormatException.
        /// </summary>
        private static NameValueCollection GraphBuilder(string jobname, string filename)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[] { TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                              TaskUtilities.GetImageName(),
                              TaskUtilities.GetEpilogCode() 
                });

            return nvcRtn;
        }

        private static NameValueCollection CodeBuilder1(string jobname, string filename, string strCode)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strHTML = TaskUtilities.GetHTMLName();
            string strImage =  TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = "This is the return data";
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[]{TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.Report, eODSOptions.None),
                    strImage,
                    TaskUtilities.GetEpilogCode(),
                    strCode
                });
            // Add appends rather than replaces, so Results holds two values: the HTML name and the
            // image name with ".png". Reading Results through the indexer returns them together as
            // one comma-separated string.
            nvcRtn.Add("Results", strHTML);
            nvcRtn.Add("Results", string.Format(CultureInfo.InvariantCulture, "{0}.png", new object[] { strImage }));
      
            return nvcRtn;
        }

        /// <summary>
        /// Fills slots 3 and 4 with the two data values and stores the Index as ReturnData. It sets
        /// no KeepCodeLog and no Results.
        /// </summary>
        private static NameValueCollection GraphBuilder2(string jobname, string filename, string strData, string strColumn, string strIndex)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strImage =  TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = strIndex;
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[]{TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                    strImage,
                    TaskUtilities.GetEpilogCode(),
                    strData,strColumn
                });
            return nvcRtn;
        }

        /// <summary>
        /// Fills the template the same way as GraphBuilder2 and also sets KeepCodeLog to true, so
        /// callers need not add it.
        /// </summary>
        private static NameValueCollection GraphBuilder2b(string jobname, string filename, string strData, string strColumn, string strIndex)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strImage =  TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = strIndex;
            nvcRtn["KeepCodeLog"] = Boolean.TrueString;
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[]{TaskUtilities.GetPrologueCode() +
                         TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                         strImage,
                         TaskUtilities.GetEpilogCode(),
                         strData,
                         strColumn
                });
            return nvcRtn;
        }

        /// <summary>
        /// Slot 0 joins the prologue with the ODS code returned for each of the HTML, Report and
        /// PDF destinations, in that order. Slots 3 to 10 take the eight caller values in argument
        /// order.
        /// </summary>
        private static NameValueCollection GraphBuilder3(string jobname, string filename, string strData, string strColumn, string strG, string strS, string strPearson, string strHoeffding, string strKendall, string strSpearman, string strIndex)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strHTML = TaskUtilities.GetHTMLName();
            string strImage = TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = strIndex;
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[] { TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)+
                             TaskUtilities.GetODSCode(eODSDestinations.Report, eODSOptions.None)+
                             TaskUtilities.GetODSCode(eODSDestinations.PDF, eODSOptions.None),
                    strImage,
                    TaskUtilities.GetEpilogCode(),
                                strData,strColumn,strG,strS,strPearson,strHoeffding,strKendall,strSpearman
                });

            return nvcRtn;
        }

        /// <summary>
        /// Fills slots 3 to 12 with ten values in argument order and records the HTML and .png
        /// Results. ReturnData is a fixed text that callers may overwrite.
        /// </summary>
        private static NameValueCollection GraphBuilderBarPreview1(string jobname, string filename, string strData, string strColumn,
            string strG, string strS, string strShape, string strBarType, 
            string strDiscrete, string strOrder, string strSumVar, string strType)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strHTML = TaskUtilities.GetHTMLName();
            string strImage = TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = "This is the return data";
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                              new object[]{TaskUtilities.GetPrologueCode() +
                         TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                         strImage,
                         TaskUtilities.GetEpilogCode(),
                         strData,strColumn,strG,strS,strShape,strBarType,strDiscrete,strOrder,strSumVar,strType});

            nvcRtn.Add("Results", strHTML);
            nvcRtn.Add("Results",
                string.Format(CultureInfo.InvariantCulture, "{0}.png", new object[] { strImage }));
            return nvcRtn;
        }

        /// <summary>
        /// Single-value variant in which slot 3 takes strData; it sets Results and a fixed
        /// ReturnData the same way as the bar preview builder.
        /// </summary>
        private static NameValueCollection GraphBuilder4(string jobname, string filename, string strData)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strHTML = TaskUtilities.GetHTMLName();
            string strImage = TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = "This is the return data";
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                              new object[]{TaskUtilities.GetPrologueCode() +
                         TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                         strImage,
                         TaskUtilities.GetEpilogCode(),
                         strData});
            nvcRtn.Add("Results", strHTML);
            nvcRtn.Add("Results",
                string.Format(CultureInfo.InvariantCulture, "{0}.png", new object[] { strImage }));
            return nvcRtn;
        }

       /// <summary>
       /// Uses the same slots as GraphBuilder2 (dataset in 3, column in 4, Index as ReturnData) and
       /// adds the HTML and .png Results entries.
       /// </summary>
       private static NameValueCollection TaskBuilder1(string jobname, string filename, string strData, string strColumn, string strIndex)
        {
            NameValueCollection nvcRtn = new NameValueCollection();

            string strText = File.ReadAllText(filename);
            string strHTML = TaskUtilities.GetHTMLName();
            string strImage = TaskUtilities.GetImageName();
            nvcRtn["Jobname"] = jobname;
            nvcRtn["Server"] = s_ServerName;
            nvcRtn["ReturnData"] = strIndex;
            nvcRtn["Code"] =
                string.Format(CultureInfo.InvariantCulture, strText,
                new object[] { TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                    strImage,
                    TaskUtilities.GetEpilogCode(),
                    strData,strColumn
                });

            nvcRtn.Add("Results", strHTML);
            nvcRtn.Add("Results",
                string.Format(CultureInfo.InvariantCulture, "{0}.png", new object[] { strImage }));
            return nvcRtn;
        }

       /// <summary>
       /// Fills slots 3 and 4 like GraphBuilder2, but records only the HTML name under Results and
       /// stores a fixed ReturnData text.
       /// </summary>
       private static NameValueCollection StatBuilder(string jobname, string filename, string strData, string strColumn)
       {
           NameValueCollection nvcRtn = new NameValueCollection();

           string strText = File.ReadAllText(filename);
           string strHTML = TaskUtilities.GetHTMLName();
           string strImage = TaskUtilities.GetImageName();
           nvcRtn["Jobname"] = jobname;
           nvcRtn["Server"] = s_ServerName;
           nvcRtn["ReturnData"] = "This is the return data";
           nvcRtn["Code"] =
               string.Format(CultureInfo.InvariantCulture, strText,
               new object[]{TaskUtilities.GetPrologueCode() +
                    TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                    strImage,
                    TaskUtilities.GetEpilogCode(),
                    strData,strColumn
                });
           nvcRtn.Add("Results", strHTML);

           return nvcRtn;
       }

    }
}
