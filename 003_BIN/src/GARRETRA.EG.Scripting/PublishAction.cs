/*
 * A scripting proxy for a publish action. It keeps a ProjectElements.PublishAction in the base
 * element field and forwards title, abstract, expiration date and server reads and writes to it.
 * Run hands the element to Application.RunElement.
 */
using System;
using GARRETRA.EG.Scripting;
using System.Runtime.InteropServices;
using GARRETRA.Shared;
using log4net;

namespace GARRETRA.EG.Scripting
{
    [ComVisible(true), Guid("F278F63F-A3A5-442F-B353-4B65497EB36C"),
   ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class PublishAction : SubmitableElement, ISASEGPublishAction
    {
        internal PublishAction(Object parent, ProjectElements.PublishAction element)
            : base(parent, element)
        {
            type = SASEGItemType.egPublishAction;
        }

        /// <summary>
        /// The getter casts the base field. The setter stores any value without checking its type,
        /// so a value that is not a PublishAction makes the getter throw InvalidCastException.
        /// </summary>
        internal ProjectElements.PublishAction Element
        {
            get
            {
                return (ProjectElements.PublishAction)element;
            }
            set
            {
                element = value;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base initialisation.
        /// </summary>
        [ComVisible(false)]
        internal override void Init(ProjectElements.ProjectCollection pc)
        {
            base.Init(pc); 
        }
        
        #region ISASEGPublishAction Members

        public void Run()
        {
            Application.RunElement(this.Element);
        }

        public ISASEGLog Log
        {
            get
            {
                return _log;
            }
        }

        public string GARRETRAServer
        {
            get
            {
                return this.Element.GARRETRAServer;
            }
            // Only an ElementException from the element becomes EG_E_INVALIDSERVER, with the
            // action's label and the original message. Any other exception propagates unchanged.
            set
            {
                try
                {
                    this.Element.GARRETRAServer = value;
                }
                catch (ProjectElements.ElementException e)
                {
                    string s = String.Format(Application.GetErrorString("EG_E_INVALIDSERVER"),
                        this.Element.Label, e.Message);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALIDSERVER, s, e);
                }
            }
        }

        public string Title
        {
            get
            {
                return this.Element.Title;
            }
            set
            {
                this.Element.Title = value;
            }
        }

        public string Abstract
        {
            get
            {
                return this.Element.Abstract;
            }
            set
            {
                this.Element.Abstract = value;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return this.Element.ExpirationDate;
            }
            set
            {
                this.Element.ExpirationDate = value;
            }
        }

        #endregion
    }
}
