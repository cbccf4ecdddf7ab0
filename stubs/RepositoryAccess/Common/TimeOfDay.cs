// Stands in for the repository SDK's value of a time field (Obnevio.RepositoryAccess.Common.TimeOfDay).
using System;

namespace Obnevio.RepositoryAccess.Common
{
    public struct TimeOfDay
    {
        private readonly TimeSpan time;

        public TimeOfDay(TimeSpan time)
        {
            this.time = new TimeSpan(time.Hours, time.Minutes, time.Seconds);
        }

        public TimeOfDay(int hours, int minutes, int seconds)
            : this(new TimeSpan(hours, minutes, seconds))
        {
        }

        public TimeSpan Time => time;

        public override string ToString()
        {
            return time.ToString(@"hh\:mm\:ss");
        }
    }
}
