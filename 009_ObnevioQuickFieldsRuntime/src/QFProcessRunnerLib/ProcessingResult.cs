using System;
using System.Runtime.InteropServices;

namespace QFProcessRunnerLib
{
    /// <summary>
    /// Flags that specify the result of a runner's ProcessFile method.
    /// </summary>
    [Guid("4B940281-629B-4A85-B038-084EDB9F0703")]
    [Flags]
    public enum ProcessingResult
    {
        /// <summary>
        /// The file was not processed by the runner.
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// The file has image.
        /// </summary>
        HasImage = 0x00000001,

        /// <summary>
        /// The file has text.
        /// </summary>
        HasText = 0x00000002,

        /// <summary>
        /// The file has tokens.
        /// </summary>
        HasTokens = 0x00000004,

        /// <summary>
        /// The file has annotations.
        /// </summary>
        HasAnnotations = 0x00000008,

        /// <summary>
        /// A page was removed from the file.
        /// </summary>
        PageRemoved = 0x00000010,

        /// <summary>
        /// The file has been modified.
        /// </summary>
        DocumentModified = 0x00000020,

        /// <summary>
        /// The criteria was satisfied.
        /// </summary>
        CriteriaSatisfied = 0x00000040,

        /// <summary>
        /// The file has messages.
        /// </summary>
        HasMessages = 0x00000080,

        /// <summary>
        /// New pages created
        /// </summary>
        PagesCreated = 0x00000100

    }
}
