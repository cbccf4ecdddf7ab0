// Stands in for the maker's designer library: Obnevio.Project.LogWriterWithCleanup, a log file in
// <LogDirectory>/<UniqueDirectory>, uniquely named by time if asked, that deletes the folder's older
// logs than TimeToLive when it is closed.
using System;
using System.IO;

namespace Obnevio.Project
{
    public class LogWriterWithCleanup : LogWriter
    {
        public bool UniquelyNamed { get; set; }

        public string LogDirectory { get; set; }

        public string UniqueDirectory { get; set; }

        public TimeSpan TimeToLive { get; set; } = TimeSpan.MaxValue;

        private string Folder
        {
            get { return Path.Combine(LogDirectory ?? Path.GetTempPath(), UniqueDirectory ?? string.Empty); }
        }

        protected override string CreateFilename()
        {
            string name = UniquelyNamed ? DateTime.Now.ToString("yyyyMMdd_HHmmss_fffffff") + ".log" : "update.log";
            return Path.Combine(Folder, name);
        }

        public override void Close()
        {
            base.Close();
            if (TimeToLive == TimeSpan.MaxValue || !Directory.Exists(Folder))
            {
                return;
            }
            DateTime oldest = DateTime.Now - TimeToLive;
            foreach (FileInfo file in new DirectoryInfo(Folder).GetFiles("*.log"))
            {
                if (file.LastWriteTime < oldest)
                {
                    file.Delete();
                }
            }
        }
    }
}
