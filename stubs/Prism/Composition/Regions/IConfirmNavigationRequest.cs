// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IConfirmNavigationRequest, an active view or view model
// that may hold up or refuse navigation away from it (it calls the continuation with its answer).
using System;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }
}
