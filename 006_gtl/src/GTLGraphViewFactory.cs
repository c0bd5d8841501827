/*
 * Declares GTLGraphViewFactory, whose only member is an empty default constructor.
 */
namespace GTL
{
    public class GTLGraphViewFactory
    {
        public GTLGraphViewFactory()
            : base()
        {
        }
    }
}
