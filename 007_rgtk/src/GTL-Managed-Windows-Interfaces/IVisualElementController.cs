/*
 * Renderer manager controller that adds a busy check, its visual element model, its style and a
 * title style chain for each span.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualElementController : IRendererManagerController
    {
        bool isBusy();
        IVisualElement getVisualElementModel();
        IStyle getStyle();
        IStyleChain getTitleStyleChain(ISpanElement span);
    }
}
