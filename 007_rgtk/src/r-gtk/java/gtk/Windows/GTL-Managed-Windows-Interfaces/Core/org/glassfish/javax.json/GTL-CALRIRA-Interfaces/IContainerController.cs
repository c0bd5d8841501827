// CALRIRA model IContainerController interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Container controller giving its IContainer model, tooltip hiding, and style chains for stack
    /// navigation and for span titles.
    /// </summary>
    public interface IContainerController : IPositionedModelOwnerController
    {
        IContainer getModel();

        void hideTooltip();
        
        IStyleChain getStackNavigationStyleChain();

        IStyleChain getSpanStyleChain( ISpanElement span, IRichTextString title  );
    }
}
