using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Task.Producers
{
    /// <summary>
    /// This class will encapsulate all of the details related to a particular
    /// piece of data (GARRETRA Dataset and Database resources).  The usage pattern will
    /// be as follows:
    /// 1.) Create instance of this class using required and optional inputs, or by inference
    /// 2.) Use valid methods to prepare temporary data for consumption
    /// 3.) Invoke task using resulting raw code (wrapped with code)
    /// 4.) Invoke cleanup code to cleanup temporary data from the task
    /// </summary>
    internal class DataInfo
    {
        public Dataset dataset;
        public string dataid;
        public string password;
        public string where;
        public string sortby;

        public DataInfo(Dataset dataset, string dataid, string password = null, string where = null, string sortby = null)
        {
            this.dataset = dataset;
            this.dataid = dataid;
            this.password = password;
            this.where = where;
            this.sortby = sortby;
        }

        public string GetDataCleanupCode(bool ignoresortby = true)
        {
            if (!string.IsNullOrEmpty(where) || !string.IsNullOrEmpty(sortby) && !ignoresortby)
            {
                var code = new System.Text.StringBuilder();
                // Perform Code for Preparation
                var tlibref = "WORK";
                var tname = string.Format("_TEMP_{0}", dataset.Name);
                var tvfilename = UtilityFunctions.GetValidGARRETRAName(tname, 32);

                code.AppendLine("PROC SQL;");
                code.AppendLine(string.Format("DROP VIEW {0}.{1};", tlibref, tvfilename));
                code.AppendLine("QUIT;");
                return code.ToString();
            }
            return null;
        }

        public string GetDataPrepareCode(out string libref, out string member, bool ignoresortby = true)
        {
            // The purpose of this routine is to create code that will take the filterting
            // and subsetting criteria that was prviously supplied and encode it into an appropriately
            // formatted view. The view will then be used to consume data in subsequent
            // operations.
            if (!string.IsNullOrEmpty(where) || !string.IsNullOrEmpty(sortby) && !ignoresortby)
            {
                var code = new System.Text.StringBuilder();
                // Determine whether a password is required
                var qlibref = dataset.Library.Libref;
                var qrefname = UtilityFunctions.GARRETRAValidLiteral(dataset.Name);

                if (!string.IsNullOrEmpty(password))
                {
                    qrefname = string.Format("{0}(pw={1})", qrefname, password);
                }
                // Perform Code for Preparation
                libref = "WORK";
                var tname = string.Format("_TEMP_{0}", dataset.Name);
                member = UtilityFunctions.GetValidGARRETRAName(tname, 32);

                code.AppendLine("PROC SQL;");
                code.AppendLine(string.Format("CREATE VIEW {0}.{1} AS", libref, member));
                code.AppendLine(string.Format("SELECT * FROM {0}.{1}", qlibref, qrefname));

                if (!string.IsNullOrEmpty(where))
                {
                    code.Append(string.Format("WHERE {0}", where));
                }

                if (!string.IsNullOrEmpty(sortby) && !ignoresortby)
                {
                    // Append a new line before trying to do the sortby since it will only really apply
                    // in the case when the where is not empty.
                    code.AppendLine();
                    code.AppendLine(string.Format("ORDER BY {0};", sortby));
                }
                else
                {
                    code.AppendLine(";");
                }

                code.AppendLine("QUIT;");
                return code.ToString();
            }
            else
            {
                libref = null;
                member = null;
                return null;
            }
        }
    }
}
