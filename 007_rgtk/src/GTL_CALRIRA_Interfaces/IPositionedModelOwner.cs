/*
 * A positioned model that also owns a layout element and a list of child positioned models.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPositionedModelOwner : IPositionedModel
    {
		ILayoutElement layout { get; set; }
		List<IPositionedModel> visualsAndContainers { get; set; }
    }
}
