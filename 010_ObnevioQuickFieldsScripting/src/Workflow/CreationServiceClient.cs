/*
 * Sends workflow creation requests to a named server's MSMQ queue through WCF. The client is its
 * own channel factory, and each call goes through a channel built on first use. That channel is
 * rebuilt when it or the factory faults or closes, and it is dropped after any failed call.
 */
namespace Obnevio.QuickFields.Scripting.Workflow
{
    using System;
    using Obnevio.Workflow.ComponentModel;
    using System.ServiceModel.Channels;
    using Obnevio.Project;
    using System.ServiceModel;

    /// <summary>
    /// A service client for ICreationService to be used when creating workflows.
    /// </summary>
    internal class CreationServiceClient : CustomQueueChannel<ICreationService>, ICreationService
    {
        /// <summary>
        /// Current channel. It is null until first use and after a failed call, and either case
        /// makes EnsureReady build a new one.
        /// </summary>
        private ICreationService channel;

        /// <summary>
        /// The queue path is fixed, so only the server name differs between instances.
        /// </summary>
        public CreationServiceClient(string serverName)
            : base(serverName, "private/lfwfcreatequeue")
        {
        }

        public void CreateWorkflow(WorkflowCreationDetails details)
        {
            try
            {
                Channel.CreateWorkflow(details);
            }
            catch (Exception ce)
            {
                // The channel is aborted before rethrowing, so a later call on this instance
                // rebuilds the channel through EnsureReady.
                HandleCommunicationException(ce);
                throw;
            }
        }

        public void CreateWorkflow(WorkflowCreationDetails details, Guid instanceId)
        {
            try
            {
                Channel.CreateWorkflow(details, instanceId);
            }
            catch (Exception ce)
            {
                HandleCommunicationException(ce);
                throw;
            }
        }

        /// <summary>
        /// This also works before any channel exists: the abort is skipped, the field is cleared
        /// and the error is still shown.
        /// </summary>
        public void HandleCommunicationException(Exception error)
        {
            ICommunicationObject co = channel as ICommunicationObject;
            if (co != null)
            {
                co.Abort();
            }
            channel = null;
            BaseProject.ShowErrorMessage(error);
        }

        protected ICreationService Channel
        {
            get
            {
                EnsureReady();
                return channel;
            }
        }

        protected override Binding CreateBinding()
        {
            // The base returns a NetMsmqBinding, so this yields that same binding with security
            // mode None.
            return base.CreateBinding() as NetMsmqBinding;
        }

        private void EnsureReady()
        {
            ICommunicationObject co = channel as ICommunicationObject;
            // Checks the factory's own State as well as the channel's, so a faulted or closing
            // factory forces a new channel even when the old channel still looks open.
            if (co == null ||
                State == CommunicationState.Faulted || co.State == CommunicationState.Faulted ||
                State == CommunicationState.Closed || co.State == CommunicationState.Closed ||
                State == CommunicationState.Closing || co.State == CommunicationState.Closing)
            {
                channel = CreateChannel();
            }
        }
    }
}
