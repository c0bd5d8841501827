/*
 * A scripting proxy for a query task. Init runs the base initialisation, then builds proxies for
 * the query's child elements through ElementProxyFactory and keeps only those that come back as
 * Task. The output settings are exposed as strings. The table type round-trips through four
 * uppercase names, and the output table name is validated and split into library and table before
 * it reaches the element.
 */
using System;
using System.Collections.Generic;
using GARRETRA.EG.Scripting;
using System.Runtime.InteropServices;
using System.Collections;
using GARRETRA.Shared;
using log4net;

namespace GARRETRA.EG.Scripting
{
    [ComVisible(true), Guid("C07E7330-8A36-489E-A179-2CCFD94BBAE7"),
    ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class Query : SubmitableElement, ISASEGQuery
    {
        
        /// <summary>
        /// Belongs to this query, not to the project-level Tasks collection, and is filled only by
        /// Init.
        /// </summary>
        private Tasks _tasks;

        internal Query(Object parent, ProjectElements.Query element)
            : base(parent, element)
        {
            type = SASEGItemType.egQuery;
            _tasks = new Tasks(this);
        }

        internal ProjectElements.Query Element
        {
            get
            {
                return (ProjectElements.Query)element;
            }
            set
            {
                element = value;
            }
        }

        /// <summary>
        /// Children that are not SubmitableElement, and children whose proxy is not a Task, are
        /// skipped. A null child list leaves _tasks empty.
        /// </summary>
        [ComVisible(false)]
        internal override void Init(ProjectElements.ProjectCollection pc)
        {
            base.Init(pc);

            //init tasks     
            IList<ProjectElements.Element> children = pc.GetChildren(this.Element);
            if (children != null)
            {
                foreach (Object ele in children)
                {
                    ProjectElements.SubmitableElement element = ele as ProjectElements.SubmitableElement;
                    if (element != null)
                    {
                        Element task = ElementProxyFactory.CreateProxy(this, element, false);
                        if (task != null && task is Task)
                        {
                            _tasks.AddElement(task);
                        }
                    }
                }
            }
        }

        #region ISASEGQuery Members

        /// <summary>
        /// Notes, OutputDatasets, PublishActions, Log and TaskCode all return objects held by the
        /// base class, not by this query.
        /// </summary>
        public ISASEGNotes Notes
        {
            get
            {
                return this.notes;
            }
        }

        public ISASEGOutputDatasets OutputDatasets
        {
            get
            {
                return _outputDatasets;
            }
        }

        public ISASEGPublishActions PublishActions
        {
            get
            {
                return _publishActions;
            }
        }

        public ISASEGTasks Tasks
        {
            get
            {
                return _tasks;
            }
        }

        public ISASEGLog Log
        {
            get
            {
                return _log;
            }
        }

        public ISASEGTaskCode TaskCode
        {
            get
            {
                return _taskCode;
            }
        }
        /// <summary>
        /// Delegates to the element, which returns pass or fail and passes back its log text
        /// through the out parameter.
        /// </summary>
        public bool Validate(out string log)
        {
            return this.Element.Validate(out log);
        }

        public void Run()
        {
            Application.RunElement(this.Element);
        }

        #endregion

        #region ISASEGQuery Members


        public bool QueryInObsEnabled
        {
            get
            {
                return this.Element.InObsEnabled;
            }
            set
            {
                this.Element.InObsEnabled = value;
            }
        }

        public int QueryInObs
        {
            get
            {
                return this.Element.InObs;
            }
            set
            {
                this.Element.InObs = value;
            }
        }

        public bool QueryOutObsEnabled
        {
            get
            {
                return this.Element.OutObsEnabled;
            }
            set
            {
                this.Element.OutObsEnabled = value;
            }
        }

        public int QueryOutObs
        {
            get
            {
                return this.Element.OutObs;
            }
            set
            {
                this.Element.OutObs = value;
            }
        }

        /// <summary>
        /// Any QueryType outside the four listed values reads back as an empty string.
        /// </summary>
        public string QueryOutputTableType
        {
            get
            {
                string type = String.Empty;
                switch (this.Element.QueryType)
                {
                    case GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_TABLE:
                        type = "TABLE";
                        break;
                    case GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_REPORT:
                        type = "REPORT";
                        break;
                    case GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_VIEW:
                        type = "VIEW";
                        break;
                    case GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_USEAPPOPTION:
                        type = "USEAPPOPTION";
                        break;

                }
                return type;
            }
            set
            {
                // Matching is case-insensitive through ToUpper, so "view" and "View" both select
                // QUERY_OP_TYPE_VIEW. Any other text throws EG_E_INVALID_OUTPUT_TABLE_TYPE naming
                // the value.
                switch (value.ToUpper())
                {
                    case "TABLE":
                        this.Element.QueryType = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_TABLE;
                        break;
                    case "REPORT":
                        this.Element.QueryType = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_REPORT;
                        break;
                    case "VIEW":
                        this.Element.QueryType = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_VIEW;
                        break;
                    case "USEAPPOPTION":
                        this.Element.QueryType = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_USEAPPOPTION;
                        break;
                    default:
                        {
                            string s = String.Format(Application.GetErrorString("EG_E_INVALID_OUTPUT_TABLE_TYPE"), value);
                            throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_OUTPUT_TABLE_TYPE, s);
                        }
                }
            }
        }

        public string QueryOutputTableName
        {
            get
            {
                return this.Element.LibrefString;
            }
            // Expects "library.table" and splits at the first dot after trimming. For example, "
            // work.sales " gives "work" and "sales", while "a.b.c" gives library "a" and table
            // "b.c". Requiring pos > 0 rejects both a missing dot and a leading dot with
            // EG_E_INVALIDLIBREFFORMAT.
            set 
            {
                value = value.Trim();
                int pos = value.IndexOf('.');
                if (pos > 0)
                {

                    string sLibname = value.Substring(0, pos);
                    string sTablename = value.Substring(pos + 1);

                    // The library part is checked with a limit argument of 8 and the table part
                    // with 32. A bad library name is reported before the table name is looked at.
                    if (UtilityFunctions.IsValidGARRETRAName(sLibname, 8))
                    {
                        if (UtilityFunctions.IsValidGARRETRAName(sTablename, 32))
                        {
                            this.Element.SetLibRefString(sLibname, sTablename);
                        }
                        else
                        {
                            throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDDATASETNAME);
                        }
                    }
                    else
                    {
                        throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDLIBRARYNAME);
                    }
                }
                else
                {
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDLIBREFFORMAT);

                }
            }
        }

        #endregion
    }
}
