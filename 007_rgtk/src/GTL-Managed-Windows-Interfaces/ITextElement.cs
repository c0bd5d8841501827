/*
 * Text visual element made of an ordered list of paragraph elements.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITextElement : IVisualElement
    {
        List<IParagraphElement> paragraphs { get; set; }
    }
}
