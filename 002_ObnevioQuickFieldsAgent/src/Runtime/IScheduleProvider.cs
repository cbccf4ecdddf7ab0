namespace Obnevio.QuickFields.Agent.Runtime
{
    using System.Collections.Generic;
    using ComponentModel;

    /// <summary>
    /// Interface that allows gathering schedules from a particular thread source
    /// </summary>
    public interface IScheduleProvider
    {
        /// <summary>
        /// Gets the available schedules from this schedule provider
        /// </summary>
        IEnumerable<Schedule> Schedules { get; }
    }
}
