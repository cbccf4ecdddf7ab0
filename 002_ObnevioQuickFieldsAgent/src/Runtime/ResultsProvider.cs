/*
 * Lists session result XML files under SessionResults, with one subfolder per schedule, and
 * narrows the list with an optional filter of named items before ResultsReader parses them into
 * Results. The filter is applied in GetFiles, so it runs again on every enumeration and on every
 * CreateReader call. GetResult fetches a single result directly by schedule and instance id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class ResultsProvider : AgentDirectoryReaderBase<Results>
    {
        /// <summary>
        /// Orders ascending by last write time, then creation time, then folder name, so the oldest
        /// files come first.
        /// </summary>
        private class SortByDate : IComparer<FileInfo>
        {
            public int Compare(FileInfo x, FileInfo y)
            {
                int result = x.LastWriteTimeUtc.CompareTo(y.LastWriteTimeUtc);
                if (result == 0)
                {
                    result = x.CreationTimeUtc.CompareTo(y.CreationTimeUtc);
                }
                if (result == 0)
                {
                    return x.DirectoryName.CompareTo(y.DirectoryName);
                }
                return result;
            }
        }

        /// <summary>
        /// Null means no filtering: every *.xml in every schedule folder is returned.
        /// </summary>
        private Agent.ComponentModel.Filter filter;

        public ResultsProvider()
            : base("SessionResults", "*.xml", SearchOption.AllDirectories)
        {
        }

        public ResultsProvider(Agent.ComponentModel.Filter filter)
            : base("SessionResults", "*.xml", SearchOption.AllDirectories)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Item names are matched without regard to case. SCHEDULE gives a schedule folder and may
        /// repeat, and INSTANCES gives a count of files to keep. DATERANGE gives two
        /// invariant-culture times joined by '|', read as UTC, and may repeat. Other names are
        /// ignored.
        /// </summary>
        protected override FileInfo[] GetFiles(DirectoryInfo scheduleDirectory, string fileFilter)
        {
            if (filter != null && filter.Items != null)
            {
                bool allSchedules = true;
                bool allDateRanges = true;
                bool takeInstances = false;
                int instances = -1;

                List<DateTime> start = new List<DateTime>();
                List<DateTime> end = new List<DateTime>();
                List<FilterItem> schedules = new List<FilterItem>();

                foreach (FilterItem item in filter.Items)
                {
                    if (String.Equals(item.Name, "SCHEDULE", StringComparison.OrdinalIgnoreCase))
                    {
                        allSchedules = false;
                        schedules.Add(item);
                    }
                    else if (String.Equals(item.Name, "INSTANCES", StringComparison.OrdinalIgnoreCase))
                    {
                        takeInstances = true;
                        // Only the parse result counts; a value that is not a number turns the
                        // instance limit off.
                        takeInstances = int.TryParse(item.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out instances);
                    }
                    else if (String.Equals(item.Name, "DATERANGE", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] parts = item.Value.Split('|');
                        // A value without exactly one '|' is skipped. With two parts, date
                        // filtering is switched on even if parsing then fails, and in that case no
                        // range is added.
                        if (parts.Length == 2)
                        {
                            allDateRanges = false;
                            DateTime dtStart;
                            DateTime dtEnd;
                            if (DateTime.TryParse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dtStart)
                                && DateTime.TryParse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dtEnd))
                            {
                                start.Add(dtStart);
                                end.Add(dtEnd);
                            }
                        }
                    }
                }

                if (allSchedules && allDateRanges)
                {
                    // With neither schedules nor ranges, the INSTANCES limit takes the first N of
                    // the date-sorted list; a value of 3 over 10 files gives the 3 earliest.
                    if (takeInstances)
                    {
                        List<FileInfo> fileSorter = new List<FileInfo>(base.GetFiles(scheduleDirectory, fileFilter));
                        fileSorter.Sort(new SortByDate());

                        List<FileInfo> instance = new List<FileInfo>(instances);

                        for (int i = 0; i < instances && i < fileSorter.Count; i++)
                        {
                            instance.Add(fileSorter[i]);
                        }
                        return instance.ToArray();
                    }
                    else
                    {
                        return base.GetFiles(scheduleDirectory, fileFilter);
                    }
                }
                else
                {
                    List<FileInfo> files = new List<FileInfo>();
                    if (allSchedules)
                    {
                        files.AddRange(base.GetFiles(scheduleDirectory, fileFilter));
                    }
                    else
                    {
                        foreach (FilterItem item2 in schedules)
                        {
                            // Each named schedule is resolved inside SessionResults; names
                            // reaching outside it are skipped, and missing folders add nothing.
                            string schedulePath = Path.Combine(scheduleDirectory.FullName, item2.Value);
                            if (!IsUnderDirectory(scheduleDirectory.FullName, schedulePath))
                            {
                                continue;
                            }
                            DirectoryInfo eachSchedule = new DirectoryInfo(schedulePath);
                            if (eachSchedule.Exists)
                            {
                                files.AddRange(eachSchedule.GetFiles(fileFilter, SearchOption));
                            }
                        }
                    }

                    // Runs backwards so that RemoveAt does not shift entries still to be checked.
                    for (int j = files.Count - 1; j >= 0; j--)
                    {
                        FileInfo file = files[j];
                        // A file is kept when no range was parsed or when it matches any range.
                        // Take a range of 08:00 to 12:00: a file created at 09:00 and written at
                        // 11:00 passes the first test, and one created at 07:00 and written at
                        // 10:00 passes the second. A file written at 13:00 fails both and is
                        // removed.
                        bool remove = start.Count == 0 && end.Count == 0;

                        for (int i = 0; i < start.Count && i < end.Count; i++)
                        {
                            DateTime dtStart = start[i];
                            DateTime dtEnd = end[i];
                            if ((file.CreationTimeUtc >= dtStart && file.LastWriteTimeUtc <= dtEnd)
                                || (file.LastWriteTimeUtc >= dtStart && file.LastWriteTimeUtc <= dtEnd))
                            {
                                remove = true;
                            }
                        }

                        if (!remove)
                        {
                            files.RemoveAt(j);
                        }
                    }

                    // The limit applies after schedule and date filtering and again keeps the
                    // earliest files by SortByDate.
                    if (takeInstances)
                    {
                        files.Sort(new SortByDate());

                        List<FileInfo> instance = new List<FileInfo>(instances);
                        for (int i = 0; i < instances && i < files.Count; i++)
                        {
                            instance.Add(files[i]);
                        }
                        return instance.ToArray();
                    }
                    else
                    {
                        return files.ToArray();
                    }
                }
            }
            else
            {
                return base.GetFiles(scheduleDirectory, fileFilter);
            }
        }
        /// <summary>
        /// Reads SessionResults/&lt;scheduleName&gt;/&lt;instanceId&gt;.xml. Returns null when the
        /// path leaves SessionResults or the file is absent, and gives the default value when
        /// reading fails, since GetItemAtIndex logs the error.
        /// </summary>
        public static Results GetResult(string scheduleName, string instanceId)
        {
            string resultsDirectory = Path.Combine(AppInfo.BaseDirectory, "SessionResults");
            string resultPath = Path.Combine(Path.Combine(resultsDirectory, scheduleName), instanceId + ".xml");
            if (!IsUnderDirectory(resultsDirectory, resultPath))
            {
                return null;
            }
            FileInfo file = new FileInfo(resultPath);
            if (file.Exists)
            {
                ResultsReader reader = new ResultsReader(new FileInfo[] { file });
                return reader.GetItemAtIndex(0);
            }
            return null;
        }

        public override IItemReader CreateReader()
        {
            return new ResultsReader(Files);
        }

        /// <summary>
        /// Compares full paths with a trailing separator on the root, ignoring case, so "..\other"
        /// or a sibling such as SessionResultsOld is refused.
        /// </summary>
        private static bool IsUnderDirectory(string baseDirectory, string path)
        {
            string root = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The reader receives the list already narrowed by the filter in GetFiles.
        /// </summary>
        protected override IEnumerator<Results> CreateEnumerator(FileInfo[] files)
        {
            return new ResultsReader(files);
        }
    }
}
