/*
 * Rich text held both as a list of spans and as a content string, with a style class.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRichTextString : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		List<ISpanElement> spans { get; set; }
		string content { get; set; }
		string styleClass { get; set; }
    }
}
