/*
 * Base model for visual elements: name, style class, action, label, short and long descriptions, a
 * selection flag, a rich-text title and footnote, and conditions. It also holds a controller
 * property and a generateController method that returns an IVisualElementController.
 */
using GTL_commons_Interfaces;
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualElement : IBIRDModel
    {
        string name { get; set; }
        string styleClass { get; set; }
        IAbstractAction action { get; set; }
        string label { get; set; }
        string description { get; set; }
        string longDescription { get; set; }
        bool selectionDisabled { get; set; }
        IRichTextString title { get; set; }
        IRichTextString footnote { get; set; }
        List<IConditionReference> conditions {get; set;}
        IVisualElementController controller { get; set; }
        IVisualElementController generateController();
    }
}
