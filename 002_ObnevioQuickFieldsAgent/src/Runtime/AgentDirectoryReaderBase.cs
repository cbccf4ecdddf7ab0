/*
 * Exposes the files matching a pattern in a folder under AppInfo.BaseDirectory as a sequence of
 * items. The folder is resolved and created once, at construction, and each enumeration rescans
 * it. The subclass turns the resulting FileInfo array into an enumerator through CreateEnumerator,
 * or into an item reader through CreateReader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public abstract class AgentDirectoryReaderBase<T> : IEnumerable<T>, IFileReaderProvider, IItemReaderProvider
    {
        private DirectoryInfo directory;
        private string fileFilter;
        private SearchOption searchOption;

        public abstract IItemReader CreateReader();

        protected abstract IEnumerator<T> CreateEnumerator(FileInfo[] files);

        public AgentDirectoryReaderBase(string subDirectory, string fileFilter)
            : this(subDirectory, fileFilter, SearchOption.TopDirectoryOnly)
        {
        }

        public AgentDirectoryReaderBase(string subDirectory, string fileFilter, SearchOption searchOption)
        {
            directory = GetDirectory(subDirectory);
            this.fileFilter = fileFilter;
            this.searchOption = searchOption;
        }

        /// <summary>
        /// Joins the two folder names, so "SessionLogs" and "Daily" give SessionLogs/Daily under
        /// the base directory, and searches only that folder's top level.
        /// </summary>
        public AgentDirectoryReaderBase(string subDirectory, string fileFilter, string subDirectory2)
        {
            string directoryPath = Path.Combine(subDirectory, subDirectory2);
            directory = GetDirectory(directoryPath);
            this.fileFilter = fileFilter;
            searchOption = SearchOption.TopDirectoryOnly;
        }

        public IEnumerable<T> Items
        {
            get
            {
                return this;
            }
        }

        public FileInfo[] Files
        {
            get
            {
                return GetFiles(directory, fileFilter);
            }
        }

        protected SearchOption SearchOption
        {
            get
            {
                return searchOption;
            }
        }

        /// <summary>
        /// Each call scans the directory again, so files added or removed between enumerations are
        /// seen.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            FileInfo[] files = GetFiles(directory, fileFilter);
            return CreateEnumerator(files);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            FileInfo[] files = GetFiles(directory, fileFilter);
            return CreateEnumerator(files);
        }

        /// <summary>
        /// Resolves the folder relative to AppInfo.BaseDirectory and creates it if it is absent;
        /// Refresh updates the cached Exists state after Create. Any failure is logged as critical
        /// and yields null.
        /// </summary>
        protected DirectoryInfo GetDirectory(string subDirectory)
        {
            DirectoryInfo directory = null;
            try
            {
                string path = Path.Combine(AppInfo.BaseDirectory, subDirectory);
                directory = new DirectoryInfo(path);
                if (!directory.Exists)
                {
                    directory.Create();
                    directory.Refresh();
                }
            }
            catch (Exception ex)
            {
                AgentLogger.WriteCriticalException(ex);
                directory = null;
            }
            return directory;
        }

        /// <summary>
        /// Returns null when the folder does not exist. The search depth comes from the stored
        /// SearchOption, not from an argument.
        /// </summary>
        protected virtual FileInfo[] GetFiles(DirectoryInfo scheduleDirectory, string fileFilter)
        {
            FileInfo[] files = null;
            if (scheduleDirectory.Exists)
            {
                files = scheduleDirectory.GetFiles(fileFilter, searchOption);
            }
            return files;
        }
    }
}
