// CALRIRA model FooterPosition enum

namespace GTL_CALRIRA_Interfaces
{
    public enum FooterPosition
    {
        BOTTOMOFPAGE,
        FLOATING
    }
}
