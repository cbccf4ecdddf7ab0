using System;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    /// <summary>
    /// The data of the runtime's DocumentCreated event, raised once for each document a block creates. It is kept
    /// apart from the client's document event payload of the same name.
    /// </summary>
    public class DocumentCreatedEventArgs : EventArgs
    {
    }
}
