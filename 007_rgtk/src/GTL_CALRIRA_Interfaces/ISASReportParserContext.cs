/*
 * Parser context contract that requires only a cleanup method.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ISASReportParserContext 
    {
		void cleanup();
    }
}
