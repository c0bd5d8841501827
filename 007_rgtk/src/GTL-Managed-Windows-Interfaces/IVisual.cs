/*
 * Positioned model that wraps one visual element.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IVisual : IPositionedModel
    {
        IVisualElement visualElement { get; set; }
    }
}
