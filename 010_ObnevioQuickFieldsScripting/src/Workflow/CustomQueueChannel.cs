/*
 * Builds a WCF channel factory whose single endpoint is an MSMQ queue on a given host. The
 * endpoint is assembled in code instead of being read from configuration.
 */
namespace Obnevio.QuickFields.Scripting.Workflow
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    internal class CustomQueueChannel<T> : System.ServiceModel.ChannelFactory<T>
    {
        string serverName;
        string queuePath;

        public CustomQueueChannel(string serverName, string queuePath)
            : base(typeof(T))
        {
            // Both fields must be set before InitializeEndpoint, because it calls
            // CreateDescription, which reads them.
            this.serverName = serverName;
            this.queuePath = queuePath;
            InitializeEndpoint(serverName, null);
        }

        public string ServerName
        {
            get { return serverName; }
        }

        public string QueuePath
        {
            get { return queuePath; }
        }

        protected override ServiceEndpoint CreateDescription()
        {
            ServiceEndpoint se =
                new ServiceEndpoint(
                    ContractDescription.GetContract(typeof(T)));

            UriBuilder ub = new UriBuilder()
            {
                Host = serverName,
                Scheme = "net.msmq",
                Path = queuePath
            };

            string drqsPath = ub.ToString();
            se.Address = new EndpointAddress(drqsPath);
            se.Binding = CreateBinding();
            return se;
        }

        /// <summary>
        /// Left empty so that no configuration section is applied over the endpoint built in
        /// CreateDescription.
        /// </summary>
        protected override void ApplyConfiguration(string configurationName)
        {
        }

        protected virtual Binding CreateBinding()
        {
            return new NetMsmqBinding(NetMsmqSecurityMode.None);
        }
    }
}
