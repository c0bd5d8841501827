using StandardTr1;

namespace GTL
{
    public partial class ManagedDelegation
    {
        // Called by the native side; it owns (and frees) the returned state.
        private unsafe UrlState* GetStateForUrlCallbackNative(UrlState* context, UrlState* url)
        {
            return UrlState.Create(m_services.GetStateForUrl(UrlState.ToManaged(url)));
        }

        private unsafe void SaveStateForUrlCallbackNative(UrlState* url, UrlState* state)
        {
            m_services.SaveStateForUrl(UrlState.ToManaged(url), UrlState.ToManaged(state));
        }
    }
}
