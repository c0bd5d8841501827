// CALRIRA model IContainer interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Positioned-model owner that holds one visual container element.
    /// </summary>
    public interface IContainer : IPositionedModelOwner
    {
        IVisualContainerElement visualContainer
        {
            get;
            set;
        }
    }
}
