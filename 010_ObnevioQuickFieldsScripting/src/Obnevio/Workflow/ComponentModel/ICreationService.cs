using System;
using System.ServiceModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Defines methods that can be called to create workflows.
    /// </summary>
    [ServiceContract()]
    internal interface ICreationService
    {
        /// <summary>
        /// Creates the workflow specified by the action definition.
        /// </summary>
        /// <param name="workflowCreationDetails">The details that specify the workflow to create.</param>
        [OperationContract(IsOneWay = true)]
        void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails);

        /// <summary>
        /// Creates the workflow specified by the action definition.
        /// This version of the method also has the Guid for the workflow register variable being passed in along with the other parameters
        /// </summary>
        /// <param name="workflowCreationDetails">The details that specify the workflow to create.</param>
        /// <param name="instanceId">The GUID of the workflow register variable to use when creating the workflow.</param>
        [OperationContract(IsOneWay = true, Name = "CreateWorkflowWithInstanceId")]
        void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails, Guid instanceId);
    }
}
