/*
 * Two unsafe delegate types, both taking raw UrlState pointers.
 */
using StandardTr1;

internal unsafe delegate UrlState* GetStateForUrlCallbackDelegate(UrlState* context, UrlState* url);

internal unsafe delegate void SaveStateForUrlCallbackDelegate(UrlState* url, UrlState* state);
