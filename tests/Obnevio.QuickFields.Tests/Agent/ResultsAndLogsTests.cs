/*
 * Checks how result files and output logs are found, filtered and kept inside their folders.
 * SaveResult writes small SessionResults XML files into per-schedule folders under
 * Results.ResultsDirectory and sets their write times. One schedule, "../Outside", resolves to a
 * folder beside the results folder, so the tests can check that it is never reported. The
 * output-log tests expect an ArgumentException for any schedule or instance name that leads out of
 * SessionLogs, and expect each OutputLogPart to be listed only from its own kind of file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Agent.ComponentModel;
using Obnevio.QuickFields.Agent.Runtime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Agent
{
    [Collection("Agent")]
    public class ResultsAndLogsTests : AgentTestBase
    {
        private void SaveResult(string schedule, string instance, DateTime written)
        {
            // Schedule "../Outside" puts the file next to SessionResults, outside it.
            string path = SaveFile(Path.Combine(Results.ResultsDirectory, schedule, instance + ".xml"),
                "<SessionResults><Item Name=\"Name\" Value=\"" + instance + "\" /><Item Name=\"Processing Errors\" Value=\"2\" /></SessionResults>");
            // The date filter reads the write time, not the file content. For DATERANGE 2020-01-01
            // to 2020-01-31, a1 (Jan 10) is inside the range, while a2 (Feb 10) and b1 (Mar 10)
            // are outside it.
            File.SetLastWriteTimeUtc(path, written);
        }

        /// <summary>
        /// Each row is a set of NAME=VALUE items separated by semicolons, and expected lists the
        /// "Name" values of the matches in sorted order. The rows show four things: filter names
        /// match in any case, the "../Outside" schedule adds nothing, a non-numeric INSTANCES value
        /// filters nothing, and filters combine.
        /// </summary>
        [Theory]
        [InlineData("SCHEDULE=A", "a1 a2")]
        [InlineData("schedule=B;SCHEDULE=../Outside", "b1")]
        [InlineData("INSTANCES=2", "a1 a2")]
        [InlineData("SCHEDULE=A;INSTANCES=1", "a1")]
        [InlineData("DATERANGE=2020-01-01T00:00:00|2020-01-31T00:00:00", "a1")]
        [InlineData("INSTANCES=x", "a1 a2 b1")]
        public void ResultsProvider_AppliesFilters(string filterItems, string expected)
        {
            SaveResult("A", "a1", new DateTime(2020, 1, 10, 0, 0, 0, DateTimeKind.Utc));
            SaveResult("A", "a2", new DateTime(2020, 2, 10, 0, 0, 0, DateTimeKind.Utc));
            SaveResult("B", "b1", new DateTime(2020, 3, 10, 0, 0, 0, DateTimeKind.Utc));
            SaveResult("../Outside", "o1", new DateTime(2020, 3, 10, 0, 0, 0, DateTimeKind.Utc));
            // Each item is split at '=' into a name and a value. The DATERANGE value keeps its '|'
            // separator, and the provider parses it.
            Filter filter = new Filter { Items = filterItems.Split(';').Select(i => new FilterItem { Name = i.Split('=')[0], Value = i.Split('=')[1] }).ToList() };

            // The key "name" is lower-case, but the saved item is called "Name"; the expected
            // output shows that result lookup ignores case.
            IEnumerable<string> names = new ResultsProvider(filter).Select(r => r.GetResult("name")).OrderBy(n => n);

            Assert.Equal(expected, string.Join(" ", names));
        }

        [Fact]
        public void GetResult_ReadsOneResultAndRefusesPathsOutsideResults()
        {
            SaveResult("A", "a1", DateTime.UtcNow);
            SaveResult("../Outside", "o1", DateTime.UtcNow);

            Results result = ResultsProvider.GetResult("A", "a1");

            Assert.Equal(new[] { "A", "a1" }, new[] { result.ScheduleId, result.InstanceId });
            // ResultsWrapper turns the "Processing Errors" item's text "2" into the integer 2.
            Assert.Equal(2, new ResultsWrapper(result).ProcessingErrors);
            // The o1 file does exist on disk, yet null is expected because its path leaves the
            // results folder.
            Assert.Null(ResultsProvider.GetResult("../Outside", "o1"));
        }

        /// <summary>
        /// The three rows cover climbing out through the schedule name, climbing out through the
        /// instance name into Schedules, and a rooted schedule name.
        /// </summary>
        [Theory]
        [InlineData("../..", "run1")]
        [InlineData("Nightly", "../../Schedules/x")]
        [InlineData("/etc", "passwd")]
        public void OutputLogs_RefuseNamesEscapingSessionLogs(string schedule, string instance)
        {
            Assert.Throws<ArgumentException>(() => OutputLogReferenceProvider.GetOutputLogFile(schedule, instance, OutputLogPart.Log));
            // The combined "schedule/instance" form must be refused in the same way as the
            // two-argument form.
            Assert.Throws<ArgumentException>(() => OutputLogReferenceProvider.CreateProvider(schedule + "/" + instance, OutputLogPart.Errors));
        }

        [Fact]
        public void OutputLogs_ListEachPartAcrossOrWithinSchedules()
        {
            // Getting the FileInfo needs no file on disk: for Errors, the path is
            // SessionLogs/<schedule>/<instance>.error.
            Assert.EndsWith(Path.Combine("SessionLogs", "Nightly", "run1.error"), OutputLogReferenceProvider.GetOutputLogFile("Nightly", "run1", OutputLogPart.Errors).FullName);
            SaveFile(Path.Combine("SessionLogs", "Nightly", "run1.error"), "failed");
            SaveFile(Path.Combine("SessionLogs", "Weekly", "run2.error"), "failed");
            SaveFile(Path.Combine("SessionLogs", "Weekly", "run2.log"), "log");

            // Without a schedule, the provider spans every schedule folder. Weekly's run2.log adds
            // no Errors entry.
            Assert.Equal("Nightly/run1 Weekly/run2", string.Join(" ", OutputLogReferenceProvider.CreateProvider(OutputLogPart.Errors).Select(r => r.ScheduleId + "/" + r.InstanceId).OrderBy(n => n)));
            Assert.Equal("run2", Assert.Single(OutputLogReferenceProvider.CreateProvider("Weekly", OutputLogPart.Errors)).InstanceId);
            // Only run2 has a .log file, so the Log part lists it alone, even though both runs
            // have .error files.
            Assert.Equal("run2", Assert.Single(OutputLogReferenceProvider.CreateProvider(OutputLogPart.Log)).InstanceId);
        }
    }
}
