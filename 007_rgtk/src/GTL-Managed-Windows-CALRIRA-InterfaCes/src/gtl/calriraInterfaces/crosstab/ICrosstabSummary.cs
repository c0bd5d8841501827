/*
 * Declares a crosstab summary that pairs a style class and a position with two separate total
 * models, one for totals and one for subtotals.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabSummary : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string styleClass { get; set; }

        CrosstabSummaryPosition position { get; set; }

        ICrosstabTotal total { get; set; }

        ICrosstabTotal subtotal { get; set; }
    }
}
