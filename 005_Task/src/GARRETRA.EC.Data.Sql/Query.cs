using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GARRETRA.EC.Task;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Data.Sql
{
    /// <summary>
    /// A query request turned into PROC SQL code:
    /// <code>
    /// &lt;Query Id="7" Type="Select|Table|View"&gt;
    ///   &lt;Data&gt;&lt;Source Id="a" Server=".." Library=".." Libref=".." Name=".."/&gt;...&lt;/Data&gt;
    ///   &lt;Columns&gt;&lt;Column Source="a" Name="Height" Function="AVG" Alias="AvgHeight"/&gt;...&lt;/Columns&gt;
    ///   &lt;Where&gt;a.Age &gt; 12&lt;/Where&gt;
    ///   &lt;GroupBy&gt;&lt;Column Source="a" Name="Sex"/&gt;&lt;/GroupBy&gt;
    ///   &lt;OrderBy&gt;&lt;Column Source="a" Name="Sex" Direction="DESC"/&gt;&lt;/OrderBy&gt;
    ///   &lt;Output Name="HEIGHTS"/&gt;
    /// &lt;/Query&gt;
    /// </code>
    /// A Select query writes its rows to the job's ODS output; a Table or View query creates the
    /// Output member in the user library of the first source's server, dropping an old one first.
    /// </summary>
    public class Query
    {
        private readonly string m_Id;
        private readonly string m_Type;
        private readonly List<DataItem> m_Sources;
        private readonly XElement m_Request;
        private readonly string m_OutputName;
        private readonly StringBuilder m_ErrorLog = new StringBuilder();

        public Query(XElement request)
        {
            m_Request = request;
            m_Id = (string)request.Attribute("Id");
            m_Type = ((string)request.Attribute("Type") ?? "Select").ToUpperInvariant();
            m_Sources = request.Element("Data").Elements("Source").Select(s => new DataItem(s)).ToList();
            XElement output = request.Element("Output");
            m_OutputName = output != null ? (string)output.Attribute("Name") : null;
            if (string.IsNullOrEmpty(m_OutputName))
                m_OutputName = string.Format("Q{0}", Util.GetUniqueKey(7, true).ToUpperInvariant());
        }

        /// <summary>Server of the first source: the query runs there.</summary>
        public string Server
        {
            get { return m_Sources.First().Server; }
        }

        /// <summary>Libraries (by name) the job assigns: those of the sources outside the user library.</summary>
        public string Libraries
        {
            get { return string.Join(",", m_Sources.Where(s => !s.InUserLibrary).Select(s => s.Library).Distinct()); }
        }

        public string GetQueryType()
        {
            return m_Type;
        }

        /// <summary>libname of the user library, when a source is in it or the query creates a member there.</summary>
        public string GetLibnameStatement()
        {
            if (CreatesMember || m_Sources.Any(s => s.InUserLibrary))
                return m_Sources.First().GetUserLibnameCode();
            return null;
        }

        /// <summary>Drops the member a Table or View query creates (the conditional drop macro).</summary>
        public string GetDropStatement()
        {
            if (!CreatesMember)
                return null;
            return string.Format(CultureInfo.InvariantCulture, "%_eg_conditional_dropds({0});", OutputMember);
        }

        public string GetCode()
        {
            var code = new StringBuilder();
            code.AppendLine("PROC SQL;");
            if (CreatesMember)
                code.AppendLine(string.Format(CultureInfo.InvariantCulture, "   CREATE {0} {1} AS", m_Type, OutputMember));

            var columns = m_Request.Element("Columns") == null ? new List<string>()
                : m_Request.Element("Columns").Elements("Column").Select(ColumnExpression).ToList();
            if (columns.Count == 0)
            {
                m_ErrorLog.AppendLine(Translate.Query_Select);
                columns.Add("*");
            }
            code.AppendLine("   SELECT " + string.Join(", ", columns));
            code.AppendLine("   FROM " + string.Join(", ", m_Sources.Select(s =>
                string.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}", s.Libref, s.Member.GARRETRAValidLiteral(),
                              string.IsNullOrEmpty(s.Id) ? "" : " AS " + s.Id))));

            string where = (string)m_Request.Element("Where");
            if (!string.IsNullOrWhiteSpace(where))
                code.AppendLine("   WHERE " + where);
            XElement groupBy = m_Request.Element("GroupBy");
            if (groupBy != null && groupBy.Elements("Column").Any())
                code.AppendLine("   GROUP BY " + string.Join(", ", groupBy.Elements("Column").Select(ColumnName)));
            XElement orderBy = m_Request.Element("OrderBy");
            if (orderBy != null && orderBy.Elements("Column").Any())
                code.AppendLine("   ORDER BY " + string.Join(", ", orderBy.Elements("Column").Select(c =>
                    ColumnName(c) + ((string)c.Attribute("Direction") == "DESC" ? " DESC" : ""))));
            code.AppendLine("   ;");
            code.AppendLine("QUIT;");
            return code.ToString();
        }

        /// <summary>The Data element of the member a Table or View query creates; null for a Select.</summary>
        public string GetResults()
        {
            if (!CreatesMember)
                return null;
            DataItem first = m_Sources.First();
            XElement data = new XElement("Data",
                new XAttribute("Id", m_Id ?? string.Empty),
                new XElement("Source",
                    new XAttribute("Type", m_Type.ToLowerInvariant()),
                    new XAttribute("Name", m_OutputName),
                    new XAttribute("Server", first.Server),
                    new XAttribute("Libref", first.UserLibref),
                    new XAttribute("Library", first.UserLibref),
                    new XAttribute("LibraryType", eLibraryTypes.UserContent.ToString())));
            return data.ToString();
        }

        public string GetErrorLog()
        {
            return m_ErrorLog.ToString();
        }

        private bool CreatesMember
        {
            get { return m_Type == "TABLE" || m_Type == "VIEW"; }
        }

        private string OutputMember
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", m_Sources.First().UserLibref, m_OutputName.GARRETRAValidLiteral()); }
        }

        private static string ColumnName(XElement column)
        {
            string source = (string)column.Attribute("Source");
            string name = ((string)column.Attribute("Name")).GARRETRAValidLiteral();
            return string.IsNullOrEmpty(source) ? name : source + "." + name;
        }

        private static string ColumnExpression(XElement column)
        {
            string expression = ColumnName(column);
            string function = (string)column.Attribute("Function");
            if (!string.IsNullOrEmpty(function))
                expression = string.Format(CultureInfo.InvariantCulture, "{0}({1})", function, expression);
            string alias = (string)column.Attribute("Alias");
            if (!string.IsNullOrEmpty(alias))
                expression += " AS " + alias.GARRETRAValidLiteral();
            return expression;
        }
    }
}
