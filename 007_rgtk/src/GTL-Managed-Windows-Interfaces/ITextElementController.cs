/*
 * Controller for a text element: it returns its model, resolves a style chain for each paragraph
 * and span pair, shows tooltips and triggers named actions.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITextElementController : IVisualElementController
    {
        ITextElement getModel();
        IStyleChain getStyleChain(IParagraphElement paragraph, ISpanElement span);
        void showTooltip();
        void triggerInteraction(string actionName);
    }
}
