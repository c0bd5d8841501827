/*
 * Text fit policies WRAP, SHORT and TRUNCATE; WRAP is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum TextFitPolicy
    {
        WRAP,
        SHORT,
        TRUNCATE
    }
}
