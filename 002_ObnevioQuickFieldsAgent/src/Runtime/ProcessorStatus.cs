namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Describes the runtime status of an agent processor
    /// </summary>
    public enum ProcessorStatus
    {
        /// <summary>
        /// The processor is running a process
        /// </summary>
        RunningProcess,

        /// <summary>
        /// The processor is not running a process and is waiting for instructions
        /// </summary>
        NotRunningProcess
    }
}
