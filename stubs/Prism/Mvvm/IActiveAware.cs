// Stand-in for Prism 5: Microsoft.Practices.Prism.IActiveAware, an object that knows whether it is the active one
// (views and view models in a region, commands watched by a CompositeCommand).
using System;

namespace Microsoft.Practices.Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
