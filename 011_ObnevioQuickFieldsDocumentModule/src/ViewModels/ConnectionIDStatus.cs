using System.Diagnostics.CodeAnalysis;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// These statuses are related to the connection being used for authenticating with a repository.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1602:Enumeration items must be documented", Justification = "Seems unnecessarily verbose")]
    public enum ConnectionIDStatus
    {
        Loading,
        NoConnections,
        SingleConnection,
        MultipleConnections,
        ConnectionNotFound
    }
}
