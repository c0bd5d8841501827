/*
 * Declares a positioned container, itself an owner of positioned models, that points to one media
 * target.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMediaContainer : IPositionedModelOwner, IPositionedModel, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IMediaTarget target { get; set; }
    }
}
