namespace Obnevio.QuickFields.Agent.Runtime
{
    using System;

    /// <summary>
    /// Provides QuickFields Agent communication exchange methods.
    /// </summary>
    public interface IAgentCommunicationService
    {
        /// <summary>
        /// Starts this communication service.
        /// </summary>
        /// <param name="agentApplication">The agent application.</param>
        /// <param name="provider">The service provider.</param>
        void Start(object agentApplication, IServiceProvider provider);

        /// <summary>
        /// Stops this communication service.
        /// </summary>
        /// <param name="agentApplication">The agent application.</param>
        /// <param name="provider">The service provider.</param>
        void Stop(object agentApplication, IServiceProvider provider);
    }
}
