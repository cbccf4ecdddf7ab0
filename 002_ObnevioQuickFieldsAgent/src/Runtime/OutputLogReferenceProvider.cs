/*
 * Lists and locates session log files kept under SessionLogs in the base directory, with one
 * subfolder per schedule. Each part of a session output maps to a file extension (.log, .summary,
 * .error or .monitor). A provider searches either all subfolders or one schedule's folder for one
 * extension, yielding OutputLogReference items through OutputLogReferenceReader. Names passed in
 * are checked to resolve inside SessionLogs before the path is used.
 */
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Agent.ComponentModel;
using System.IO;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class OutputLogReferenceProvider : AgentDirectoryReaderBase<OutputLogReference>
    {
        public OutputLogReferenceProvider()
            : base("SessionLogs", "*.log", SearchOption.AllDirectories)
        {
        }

        /// <summary>
        /// Reached only through CreateProvider; the search always includes subfolders.
        /// </summary>
        private OutputLogReferenceProvider(string directory, string partFilter)
            : base(directory, partFilter, SearchOption.AllDirectories)
        {
        }

        public override IItemReader CreateReader()
        {
            return new OutputLogReferenceReader(Files);
        }

        protected override IEnumerator<OutputLogReference> CreateEnumerator(FileInfo[] files)
        {
            return new OutputLogReferenceReader(files);
        }


        /// <summary>
        /// Builds SessionLogs/&lt;schedule&gt;/&lt;instance&gt;&lt;ext&gt; from the part; schedule
        /// "Nightly", instance "42" and Errors give SessionLogs/Nightly/42.error. Unknown parts
        /// fall back to .log, and the file need not exist.
        /// </summary>
        public static FileInfo GetOutputLogFile(string schedule, string instance, OutputLogPart part)
        {
            string fullPath = AppInfo.BaseDirectory;
            fullPath = Path.Combine(fullPath, "SessionLogs");
            fullPath = Path.Combine(fullPath, schedule);

            string partString;
            switch (part)
            {
                case OutputLogPart.Summary:
                    partString = ".summary";
                    break;
                case OutputLogPart.Errors:
                    partString = ".error";
                    break;
                case OutputLogPart.Monitor:
                    partString = ".monitor";
                    break;
                case OutputLogPart.Log:
                default:
                    partString = ".log";
                    break;
            }
            fullPath = Path.Combine(fullPath, instance + partString);
            if (!IsUnderDirectory(Path.Combine(AppInfo.BaseDirectory, "SessionLogs"), fullPath))
            {
                throw new ArgumentException("The schedule or instance does not denote a session log file.");
            }
            return new FileInfo(fullPath);
        }

        /// <summary>
        /// Compares full paths after normalising, with a trailing separator appended to the root so
        /// a sibling such as SessionLogsOld does not match. For example, schedule "..\x" resolves
        /// to BaseDirectory\x, which lacks the SessionLogs\ prefix and is rejected. Case is
        /// ignored.
        /// </summary>
        private static bool IsUnderDirectory(string baseDirectory, string path)
        {
            string root = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Searches every schedule folder for the part's extension. Unknown parts fall to *.monitor
        /// here, while GetOutputLogFile falls to .log.
        /// </summary>
        public static OutputLogReferenceProvider CreateProvider(OutputLogPart part)
        {
            switch (part)
            {
                case OutputLogPart.Log:
                    return new OutputLogReferenceProvider();
                case OutputLogPart.Summary:
                    return new OutputLogReferenceProvider("SessionLogs", "*.summary");
                case OutputLogPart.Errors:
                    return new OutputLogReferenceProvider("SessionLogs", "*.error");
                case OutputLogPart.Monitor:
                default:
                    return new OutputLogReferenceProvider("SessionLogs", "*.monitor");
            }
        }

        /// <summary>
        /// Rejects a schedule that resolves outside SessionLogs before the base constructor gets to
        /// create the folder.
        /// </summary>
        public static OutputLogReferenceProvider CreateProvider(string schedule, OutputLogPart part)
        {
            string subDirectory = Path.Combine("SessionLogs", schedule);
            if (!IsUnderDirectory(Path.Combine(AppInfo.BaseDirectory, "SessionLogs"), Path.Combine(AppInfo.BaseDirectory, subDirectory)))
            {
                throw new ArgumentException("The schedule does not denote a session log directory.", "schedule");
            }
            switch (part)
            {
                case OutputLogPart.Log:
                    // The Log part lists the *.log files of this schedule only.
                    return new OutputLogReferenceProvider(subDirectory, "*.log");
                case OutputLogPart.Summary:
                    return new OutputLogReferenceProvider(subDirectory, "*.summary");
                case OutputLogPart.Errors:
                    return new OutputLogReferenceProvider(subDirectory, "*.error");
                case OutputLogPart.Monitor:
                default:
                    return new OutputLogReferenceProvider(subDirectory, "*.monitor");
            }
        }

    }
}
