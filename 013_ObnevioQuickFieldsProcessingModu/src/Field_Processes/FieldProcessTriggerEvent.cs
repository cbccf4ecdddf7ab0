namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    /// <summary>
    /// Sets when a field subprocess runs. Values start at 1, so a default of 0 matches no member.
    /// </summary>
    public enum FieldProcessTriggerEvent
    {
        /// <summary>
        /// Trigger event defines the point at which a subprocess  be triggered to run.
        /// OnView is the default
        /// </summary>
        OnView = 1,
        /// <summary>
        /// Trigger event defines the point at which a subprocess  be triggered to run.
        /// OnStore should be applied when the contents of the field should not be run until export  
        /// </summary>
        OnStore = 2,
        /// <summary>
        /// Trigger event defines the point at which a subprocess  be triggered to run.
        /// OnProcess should be applied when the contents of the field should only be run when the process is run
        /// </summary>
        OnProcess = 3,
    }
}
