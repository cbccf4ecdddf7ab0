using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// A view model that hands its event aggregator to its view.
    /// </summary>
    public interface IEventAggregatorProvider
    {
        IEventAggregator EventAggregator { get; }
    }
}
