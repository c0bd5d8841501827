/*
 * Twenty fit policies for axis tick values; members number from zero in declared order, so NONE is
 * the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum AxisTickValueFitPolicy
    {
        NONE,
        THIN,
        ROTATE,
        ROTATETHIN,
        STAGGER,
        STAGGERTHIN,
        STAGGERTRUNCATE,
        STAGGERTRUNCATEDROP,
        STAGGERROTATE,
        TRUNCATE,
        TRUNCATEROTATE,
        TRUNCATESTAGGER,
        TRUNCATETHING,
        PERCENTTILETHINFROMMIN,
        PERCENTTILETHINFROMMEDIAN,
        PERCENTTILETHINFROMMAX,
        EXTRACT,
        EXTRACTALWAYS,
        ROTATEALWAYS,
        ROTATEALWAYSDROP
    }
}
