/*
 * Part of the proxy factory that maps a shortcut element to its scripting proxy by runtime type,
 * testing data, information map and file shortcuts in turn.
 */
using System;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    internal sealed partial class ElementProxyFactory
    {
        /// <summary>The proxy of a shortcut: Data, InformationMap or File.</summary>
        private static Element CreateShortCutProxy(Element parentProxy, po.ShortCutToElement shortCut)
        {
            if (shortCut is po.ShortCutToData)
            {
                return new Data(parentProxy, (po.ShortCutToData)shortCut);
            }
            if (shortCut is po.ShortCutToInfoMap)
            {
                return new InformationMap(parentProxy, (po.ShortCutToInfoMap)shortCut);
            }
            if (shortCut is po.ShortCutToFile)
            {
                return new File(parentProxy, (po.ShortCutToFile)shortCut);
            }
            // Any other kind of shortcut gets no proxy, so null is returned.
            return null;
        }
    }
}
