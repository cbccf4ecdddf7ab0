namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Gets details about the process engine.
    /// </summary>
    public interface IQFEngineInfo : IScriptObject
    {
        /// <summary>
        /// Gets the name exposed by the engine.
        /// </summary>
        string EngineName { get; }

        /// <summary>
        /// Gets a value indicating whether the process engine is currently running.
        /// </summary>
        bool IsEngineRunning { get; }

        /// <summary>
        /// Gets the location of the process engine.
        /// </summary>
        string EngineDirectory { get; }

        /// <summary>
        /// Gets the information exposed by the process engine in object form.
        /// </summary>
        /// <returns>Engine details.</returns>
        object RetrieveEngineDetails();
    }
}
