namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// An object handed to user scripts; <see cref="ComponentModel.BaseScriptObject"/> is its base implementation.
    /// </summary>
    public interface IScriptObject
    {
        /// <summary>
        /// Gets an instance of the QFAPI class.
        /// </summary>
        QFAPI API { get; }
    }
}
