/*
 * Abstract factory that a host subclasses to supply the agent's communication services, schedule
 * providers and loggers as sequences, and to build its processor.
 */
using System.Collections.Generic;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public abstract class AgentFactoryBase
    {
        protected AgentFactoryBase()
        {
        }

        public abstract IEnumerable<IAgentCommunicationService> CommunicationServices
        {
            get;
        }

        public abstract IEnumerable<IScheduleProvider> ScheduleProviders
        {
            get;
        }

        public abstract IEnumerable<IAgentLogger> AgentLoggers
        {
            get;
        }

        public abstract IAgentProcessor CreateAgentProcessor();
    }
}
