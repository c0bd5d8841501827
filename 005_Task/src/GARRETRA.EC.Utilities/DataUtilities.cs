using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;

namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// Finds data sets of the directory model and reads their values. Listing libraries and data sets
    /// and reading rows go through the IOM OLE DB provider (Mono has none).
    /// </summary>
    public static class DataUtilities
    {
        /// <summary>A request's Source element: attributes Server, Library (name) and Name.</summary>
        public static Dataset GetDataset(XElement source)
        {
            return GetDataset((string)source.Attribute("Server"), (string)source.Attribute("Library"), (string)source.Attribute("Name"));
        }

        /// <summary>A data set path "server/library/member".</summary>
        public static Dataset GetDataset(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length != 3)
                throw new ArgumentException("Expected server/library/member", "path");
            return GetDataset(parts[0], parts[1], parts[2]);
        }

        public static Dataset GetDataset(string server, string library, string name)
        {
            return GetDataset(Util.CurrentSession.GetService("DirectoryService") as DirectoryService, server, library, name);
        }

        public static Dataset GetDataset(DirectoryService directory, string server, string library, string name)
        {
            Server srv = directory.Broker.Root.Servers[server] as Server;
            if (srv == null)
                throw new ArgumentException("Server not found: " + server, "server");
            Library lib = srv.Libraries[library] as Library;
            if (lib == null)
                throw new ArgumentException("Library not found: " + library, "library");
            Dataset dataset = lib.Datasets[name] as Dataset;
            if (dataset == null)
                throw new ArgumentException("Data set not found: " + name, "name");
            return dataset;
        }

        /// <summary>All rows and columns: a GetData document.</summary>
        public static string GetValues(Dataset dataset)
        {
            return GetValues(dataset, 1, -1, null);
        }

        /// <summary>
        /// Rows from the one-based index, limit of them (all when negative), of the named columns (all when null):
        /// &lt;GetValues|GetData Name Library Libref Server&gt;&lt;Row&gt;&lt;Value Column="..."&gt;text&lt;/Value&gt;...
        /// The root is GetData when all rows are asked for.
        /// </summary>
        public static string GetValues(Dataset dataset, int index, int limit, ICollection columns)
        {
            string select = columns == null ? "*" : string.Join(", ", columns.Cast<string>().Select(c => c.GARRETRAValidLiteral()));
            XElement root = new XElement(limit < 0 ? "GetData" : "GetValues",
                new XAttribute("Name", dataset.Name),
                new XAttribute("Library", dataset.Library.Name),
                new XAttribute("Libref", dataset.Library.Libref),
                new XAttribute("Server", dataset.Server.Name));

            GARRETRAWorkspace ws = dataset.Server.GetWorkspace();
            OleDbConnection conn = null;
            try
            {
                dataset.Library.TryAssign(ws);
                conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + ws.ID);
                conn.Open();
                var cmd = new OleDbCommand(string.Format("select {0} from {1}.{2}", select, dataset.Library.Libref, dataset.Name.GARRETRAValidLiteral()), conn);
                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    int row = 0;
                    while (dr.Read() && (limit < 0 || row < index - 1 + limit))
                    {
                        if (++row < index)
                            continue;
                        var xrow = new XElement("Row");
                        for (int i = 0; i < dr.FieldCount; i++)
                            xrow.Add(new XElement("Value", new XAttribute("Column", dr.GetName(i)), dr[i].ToString()));
                        root.Add(xrow);
                    }
                }
            }
            finally
            {
                if (conn != null)
                    conn.Close();
                dataset.Server.ReturnWorkspace(ws);
            }
            return root.ToString();
        }
    }
}
