using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Reads the schedules stored as Schedules\*.xml in the agent's program files directory.
    /// </summary>
    public class ScheduleProvider : AgentDirectoryReaderBase<Schedule>, IScheduleProvider
    {
        public ScheduleProvider()
            : base(Schedule.Directory, Schedule.FileFilter)
        {
        }

        public IEnumerable<Schedule> Schedules
        {
            get { return this; }
        }

        public override IItemReader CreateReader()
        {
            return new ScheduleReader(Files);
        }

        protected override IEnumerator<Schedule> CreateEnumerator(FileInfo[] files)
        {
            return new ScheduleReader(files);
        }

        /// <summary>
        /// Returns the stored schedule with this name (ignoring case), or null when there is none;
        /// with throwIfNotFound set, a missing schedule throws agent error 301 instead.
        /// </summary>
        public static Schedule GetSchedule(string scheduleName, bool throwIfNotFound)
        {
            foreach (Schedule schedule in new ScheduleProvider())
            {
                // Files that fail to load come back as null items.
                if (schedule != null && string.Equals(schedule.Name, scheduleName, StringComparison.OrdinalIgnoreCase))
                {
                    return schedule;
                }
            }
            if (throwIfNotFound)
            {
                throw AgentErrors.NewInvalidOperationException(301, scheduleName);
            }
            return null;
        }
    }
}
