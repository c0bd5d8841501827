/*
 * Base of the scripting proxies for elements that can be submitted to run. It subscribes to the
 * model element's job state events. On completion it discards the previous run's log, task code,
 * results and output datasets, then rereads the element's children with the same walk Init does at
 * load. The result option properties pass straight through to the model element, and the graph
 * format and style names are checked before they are stored.
 */
using System;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>
    /// The base of the proxies of submitable elements: the log, results, output data and task code a
    /// run left under the element, and the element's result options.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class SubmitableElement : Element
    {
        /// <summary>
        /// Log and task code are single children; they stay null until a walk finds one.
        /// </summary>
        protected Log _log;
        protected Results _results;
        protected OutputDatasets _outputDatasets;
        protected TaskCode _taskCode;

        internal SubmitableElement(object parent, po.SubmitableElement element) : base(parent, element)
        {
            _results = new Results(this);
            _outputDatasets = new OutputDatasets(this);
            // Through this subscription the model element holds a reference to the proxy for as
            // long as the handler stays attached.
            element.JobStateChanged += new po.SubmitJobEventHandler(OnStateChanged);
        }

        /// <summary>Takes the log, results, output data and task code a finished run left under the element.</summary>
        private void OnStateChanged(object sender, po.SubmitJobEventArgs args)
        {
            // Only the Completed state triggers a reread, and only while the element still belongs
            // to a project, whose collection supplies the children.
            if (args.State == po.SubmitJobState.Completed && element.Project != null)
            {
                // Clearing first matters. Without it, a rerun would append a second set of results
                // and datasets, and a run that left no log would keep the old one.
                _log = null;
                _taskCode = null;
                _results.RemoveAll();
                _outputDatasets.RemoveAll();
                ReadRunChildren(element.Project);
            }
        }

        private po.SubmitableElement Submitable
        {
            get { return (po.SubmitableElement)element; }
        }

        internal override void Init(po.ProjectCollection pc)
        {
            // Base Init loads notes and publish actions before the run children are read.
            base.Init(pc);
            ReadRunChildren(pc);
        }

        private void ReadRunChildren(po.ProjectCollection pc)
        {
            // If several Log or Code children exist, the last one found wins. Results and output
            // data are collected in child order, and each is initialised before it is added.
            foreach (po.Element child in pc.GetChildren(element))
            {
                if (child is po.Log)
                {
                    _log = new Log(this, (po.Log)child);
                }
                else if (child is po.ODSResult)
                {
                    Result result = new Result(this, (po.ODSResult)child);
                    result.Init(pc);
                    _results.AddElement(result);
                }
                else if (child is po.ShortCutToData)
                {
                    OutputData data = new OutputData(this, (po.ShortCutToData)child);
                    data.Init(pc);
                    _outputDatasets.AddElement(data);
                }
                else if (child is po.Code)
                {
                    _taskCode = new TaskCode(this, (po.Code)child);
                }
            }
        }

        #region result options
        public bool UseApplicationOptions
        {
            get { return Submitable.UseApplicationOptions; }
            set { Submitable.UseApplicationOptions = value; }
        }

        public bool GenHTML
        {
            get { return Submitable.GenHTML; }
            set { Submitable.GenHTML = value; }
        }

        public bool GenRTF
        {
            get { return Submitable.GenRTF; }
            set { Submitable.GenRTF = value; }
        }

        public bool GenPDF
        {
            get { return Submitable.GenPDF; }
            set { Submitable.GenPDF = value; }
        }

        public bool GenListing
        {
            get { return Submitable.GenListing; }
            set { Submitable.GenListing = value; }
        }

        public bool GenGarretraReport
        {
            get { return Submitable.GenGarretraReport; }
            set { Submitable.GenGarretraReport = value; }
        }

        /// <summary>ACTIVEX, JAVA, JPEG, GIF, ACTIVEXIMAGE, JAVAIMAGE, SASEMF or PNG.</summary>
        public string GraphImageFormat
        {
            get { return Submitable.GraphImageFormat; }
            set
            {
                // Matching ignores case and the stored form is upper case, so "png" is saved as
                // "PNG". Anything outside the eight names throws a ScriptingException with the
                // invalid graph format code and the value in its message.
                switch (value.ToUpper())
                {
                    case "ACTIVEX":
                    case "JAVA":
                    case "JPEG":
                    case "GIF":
                    case "ACTIVEXIMAGE":
                    case "JAVAIMAGE":
                    case "SASEMF":
                    case "PNG":
                        Submitable.GraphImageFormat = value.ToUpper();
                        break;
                    default:
                        string errorString = string.Format(Application.GetErrorString("EG_E_INVALID_GRAPH_IMAGE_FORMAT"), value);
                        throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_GRAPH_IMAGE_FORMAT, errorString);
                }
            }
        }

        public string PDFODSStyle
        {
            get { return Submitable.PDFODSStyle; }
            set { Submitable.PDFODSStyle = StyleName(value); }
        }

        public string RTFODSStyle
        {
            get { return Submitable.RTFODSStyle; }
            set { Submitable.RTFODSStyle = StyleName(value); }
        }

        public string HTMLODSStyle
        {
            get { return Submitable.HTMLODSStyle; }
            set { Submitable.HTMLODSStyle = StyleName(value); }
        }

        public string GarretraReportStyle
        {
            get { return Submitable.GarretraReportStyle; }
            set { Submitable.GarretraReportStyle = StyleName(value); }
        }

        /// <summary>
        /// Resolves a style through the Application and returns the name the lookup reports, which
        /// is what gets stored. Any failure of the lookup is rethrown as a ScriptingException with
        /// the invalid style code, with the original kept as the inner exception.
        /// </summary>
        private static string StyleName(string styleName)
        {
            try
            {
                return Application.GetStyleInfo(styleName).Name;
            }
            catch (Exception err)
            {
                string errorString = string.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), styleName);
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, errorString, err);
            }
        }
        #endregion
    }
}
