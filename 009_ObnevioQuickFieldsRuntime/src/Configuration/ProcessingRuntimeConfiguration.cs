namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The settings of processes run on each page of completed documents.
    /// </summary>
    public class ProcessingRuntimeConfiguration : RuntimeConfiguration
    {
        public string Processes { get; set; }
        public bool CanBeParallelized { get; set; }
    }
}
