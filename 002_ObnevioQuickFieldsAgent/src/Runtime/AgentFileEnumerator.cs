/*
 * Walks a fixed list of files one index at a time and turns each into an item: it opens the file
 * as XML and hands the reader to the subclass's ReadFile(FileInfo, XmlReader). The list can come
 * from FileInfo objects, from path strings, or from a transfer file of one path per line.
 * SaveItemsToFile writes that transfer file, so a file list can be passed on and reloaded. Items
 * are read on demand, not stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public abstract class AgentFileEnumerator<T> : IEnumerator<T>, IFileReader, IItemReader
    {
        /// <summary>
        /// Starts at -1 so the first MoveNext lands on index 0; reading Current before that throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int currentIndex = -1;
        private FileInfo[] files;

        public AgentFileEnumerator(string transferFile)
            : this(File.ReadAllLines(transferFile))
        {
        }

        protected abstract T ReadFile(FileInfo file, XmlReader reader);

        public AgentFileEnumerator(FileInfo[] files)
        {
            this.files = files;
        }

        public AgentFileEnumerator(string[] files)
        {
            List<FileInfo> fileInfos = new List<FileInfo>();
            foreach (string file in files)
            {
                fileInfos.Add(new FileInfo(file));
            }
            this.files = fileInfos.ToArray();
        }

        public int CurrentIndex
        {
            get
            {
                return currentIndex;
            }
        }

        public int Count
        {
            get
            {
                return files.Length;
            }
        }

        /// <summary>
        /// Reads and parses the file again on every access.
        /// </summary>
        public T Current
        {
            get
            {
                return ReadFile(currentIndex);
            }
        }

        public FileInfo[] Files
        {
            get
            {
                return files;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return GetCurrentObject();
            }
        }

        protected virtual bool CreateXmlReader
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With 2 files the index goes 0, then 1, then 2, which equals Length, so false is
        /// returned.
        /// </summary>
        public virtual bool MoveNext()
        {
            return (++currentIndex != files.Length);
        }

        public virtual void Reset()
        {
            currentIndex = -1;
        }

        public virtual void SaveItemsToFile(string file)
        {
            List<string> transfer = new List<string>();
            foreach (FileInfo fileInfo in Files)
            {
                transfer.Add(fileInfo.FullName);
            }
            File.WriteAllLines(file, transfer.ToArray());
        }

        public virtual void Dispose()
        {
        }

        public virtual T GetItemAtIndex(int index)
        {
            return ReadFile(index);
        }

        public object GetObjectAtIndex(int index)
        {
            return ReadFile(index);
        }

        protected virtual object GetCurrentObject()
        {
            return Current;
        }

        /// <summary>
        /// The index must be in [0, Count); outside that range IndexOutOfRangeException is thrown,
        /// because that throw sits outside the try. Errors while opening or parsing are logged as
        /// diagnostic errors and give default(T). When CreateXmlReader is false the subclass gets a
        /// null reader and the file is not opened here.
        /// </summary>
        protected virtual T ReadFile(int index)
        {
            try
            {
                if (index >= 0 && index < files.Length)
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    settings.IgnoreProcessingInstructions = true;

                    FileInfo file = files[index];
                    if (CreateXmlReader)
                    {
                        // Opened with FileShare.Read so other readers can hold the file at the
                        // same time; both the stream and the reader are disposed once the item is
                        // built.
                        using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            using (XmlReader reader = XmlReader.Create(stream, settings))
                            {
                                return ReadFile(file, reader);
                            }
                        }
                    }
                    else
                    {
                        return ReadFile(file, null);
                    }
                }

            }
            catch (Exception ex)
            {
                AgentLogger.WriteDiagnosticError(ex);
                return default(T);
            }
            throw new IndexOutOfRangeException();
        }
    }
}
