// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.NavigationResult, the outcome handed to a navigation
// callback (true, false when refused or the region is missing, or the error).
using System;

namespace Microsoft.Practices.Prism.Regions
{
    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            this.Context = context;
            this.Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            this.Context = context;
            this.Error = error;
            this.Result = false;
        }

        public bool? Result { get; private set; }

        public Exception Error { get; private set; }

        public NavigationContext Context { get; private set; }
    }
}
