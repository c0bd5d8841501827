/*
 * Logarithm bases TEN, TWO or E; TEN is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum LogarithmBase
    {
        TEN,
        TWO,
        E
    }
}
