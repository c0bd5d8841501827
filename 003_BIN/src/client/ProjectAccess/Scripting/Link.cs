/*
 * Exposes a link between two project elements to COM scripting, with proxies for both ends built
 * during Init.
 */
using System;
using System.Runtime.InteropServices;
using Qscript;

using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    #region Link
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.Link"),
    System.Runtime.InteropServices.Guid("70F292DB-399A-4EB7-AF66-3770663EEF95")]
    public class Link : Element, ISASEGLink
    {
        /// <summary>
        /// Proxy for the source end; it is null until Init runs, or when the factory returns no
        /// proxy for that end.
        /// </summary>
        private Element _from = null;
        private Element _to = null;

        internal Link(object parent, GARRETRA.EG.ProjectElements.Link element) : base(parent, element) 
        {
            type = SASEGItemType.egLink;
        }

        #region methods

        // ISASEGItem
        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);
            GARRETRA.EG.ProjectElements.Link link = element as GARRETRA.EG.ProjectElements.Link;

            if (link != null)
            {
                // Both ends are looked up by id in the project collection and wrapped with
                // onlyTopLevel false, so notes or logs at either end also get a proxy.
                _from = ElementProxyFactory.CreateProxy(this, pc.GetElement(link.FromID), false);
                _to = ElementProxyFactory.CreateProxy(this, pc.GetElement(link.ToID), false);
            }

        }

        #endregion

        #region properties

        // ISASEGLink
        public object From { get { return _from; } }
        public object To { get { return _to; } }

        #endregion
    }

    #endregion
}
