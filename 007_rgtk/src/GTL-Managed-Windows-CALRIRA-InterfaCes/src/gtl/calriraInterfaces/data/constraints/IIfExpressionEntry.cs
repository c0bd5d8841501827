/*
 * Declares one entry of an if-expression condition: a name, a style class, the nested element
 * position and alignment, an expression and an image.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IIfExpressionEntry : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string styleClass { get; set; }

        NestedElementPosition nestedElementPosition { get; set; }

        NestedElementAlign nestedElementAlign { get; set; }

        IBIRDExpression expression { get; set; }

        IBIRDImage image { get; set; }
    }
}
