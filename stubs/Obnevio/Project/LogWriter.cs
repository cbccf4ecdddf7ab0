// Stands in for the maker's designer library: Obnevio.Project.LogWriter, a text log file opened on first write.
using System;
using System.IO;

namespace Obnevio.Project
{
    public class LogWriter : IDisposable
    {
        private StreamWriter writer;
        private string filename;

        public string Filename
        {
            get
            {
                if (filename == null)
                {
                    filename = CreateFilename();
                }
                return filename;
            }
            set { filename = value; }
        }

        public void WriteLine(string message)
        {
            if (writer == null)
            {
                string directory = Path.GetDirectoryName(Path.GetFullPath(Filename));
                Directory.CreateDirectory(directory);
                writer = new StreamWriter(Filename, true);
            }
            writer.WriteLine(message);
        }

        public void Flush()
        {
            if (writer != null)
            {
                writer.Flush();
            }
        }

        public virtual void Close()
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        protected virtual string CreateFilename()
        {
            return Path.Combine(Path.GetTempPath(), "log.log");
        }
    }
}
