/*
 * Checks that schedules and session references survive being written to and read from their XML
 * files, and how their names are matched. The round-trip test writes a schedule for each trigger
 * type, reads it back through ScheduleProvider under a lower-case name, and expects the read copy
 * to write out the same text. So every field NewTrigger sets must be both written and read. The
 * other tests check that a dotted schedule name is found in its underscored form, and that a
 * reference whose Name attribute is invalid takes its file name instead.
 */
using System;
using System.IO;
using Obnevio.QuickFields.Agent;
using Obnevio.QuickFields.Agent.ComponentModel;
using Obnevio.QuickFields.Agent.Runtime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Agent
{
    [Collection("Agent")]
    public class ScheduleTests : AgentTestBase
    {
        private static Trigger NewTrigger(TriggerType type)
        {
            // No DateTimeKind is given. The same unspecified-kind value must come back after
            // writing and reading, or the XML text differs.
            DateTime start = new DateTime(2026, 3, 4, 5, 6, 0);
            switch (type)
            {
                case TriggerType.RunOnce:
                    // Each trigger gets values other than the defaults, so a field dropped while
                    // writing or reading changes the compared text.
                    return new RunOnceTrigger(start) { EndDate = new DateTime(2026, 4, 1, 23, 30, 0), DurationMinutes = 90, IntervalMinutes = 15, KillAtDurationEnd = false };
                case TriggerType.RunDaily:
                    return new DailyTrigger(start) { DaysInterval = 2, Disabled = true };
                case TriggerType.RunWeekly:
                    return new WeeklyTrigger { BeginDate = start, StartHour = 7, StartMinute = 45, WeeksInterval = 3, WeekDays = DaysOfTheWeek.Monday | DaysOfTheWeek.Friday, IsWeekdays = true };
                default:
                    return new MonthlyTrigger { BeginDate = start, DayOfMonth = 15, DayOfWeek = DaysOfTheWeek.Tuesday, WhichWeeks = WhichWeek.LastWeek, Months = MonthsOfTheYear.January | MonthsOfTheYear.July };
            }
        }

        [Theory]
        [InlineData(TriggerType.RunOnce)]
        [InlineData(TriggerType.RunDaily)]
        [InlineData(TriggerType.RunWeekly)]
        [InlineData(TriggerType.RunMonthly)]
        [InlineData(TriggerType.RunMonthlyDOW)]
        public void ScheduleAndTrigger_RoundTripThroughScheduleFile(TriggerType type)
        {
            Schedule schedule = new Schedule { Name = "Nightly", SessionReferenceName = "Invoices", Priority = 5, Options = ScheduleOptionFlags.ScanPages | ScheduleOptionFlags.SendsEmail, Trigger = NewTrigger(type) };
            // A day-of-week monthly trigger is only made by reading one; its type is kept from the XML.
            string written = ToXml(w => schedule.WriteXml(w, null)).Replace("Type=\"RunMonthly\"", "Type=\"" + type + "\"");
            SaveFile(Path.Combine(Schedule.Directory, "Nightly.xml"), written);

            // The file is Nightly.xml but the lookup uses "nightly", so the provider is expected
            // to match names whatever their case.
            Schedule read = ScheduleProvider.GetSchedule("nightly", false);

            Assert.Equal(type, read.Trigger.TriggerType);
            // Comparing the whole rewritten text checks every attribute and element at once, not
            // just the trigger type.
            Assert.Equal(written, ToXml(w => read.WriteXml(w, null)));
        }

        [Fact]
        public void GetSchedule_FindsScheduleUnderItsCorrectedName()
        {
            SaveSchedule("Daily.Scan", "Invoices", new DailyTrigger(new DateTime(2026, 1, 1)));

            // The schedule saved as "Daily.Scan" must be found under "Daily_Scan" and read back
            // with that name. An unsaved name gives null.
            Assert.Equal("Daily_Scan", ScheduleProvider.GetSchedule("Daily_Scan", false).Name);
            Assert.Null(ScheduleProvider.GetSchedule("Weekly", false));
        }

        [Fact]
        public void SessionReference_RoundTripsAndFallsBackToFileNameForInvalidName()
        {
            SaveReference("Invoices", "/data/Invoices.qfx");
            // This file is written by hand with the invalid name "Or.ders", a SessionPath
            // attribute, Imported="true" and an empty SessionPassword element.
            SaveFile(Path.Combine(SessionReference.Directory, "Orders.xml"), "<SessionReference Name=\"Or.ders\" SessionPath=\"/data/Orders.qfx\" Imported=\"true\"><SessionPassword /></SessionReference>");

            SessionReference reference = SessionReferenceProvider.GetReference("Invoices");
            Assert.Equal(new[] { "Invoices", "7", "/data/Invoices.qfx" }, new[] { reference.SessionName, reference.SessionId, reference.SessionFilePath });
            // SaveReference sets no password, so none must come back.
            Assert.Null(reference.SessionPassword);
            // The lookup uses the file name "Orders", since the Name attribute inside is invalid.
            SessionReference renamed = SessionReferenceProvider.GetReference("Orders");
            Assert.True(renamed.ImportedSession);
            Assert.Equal("/data/Orders.qfx", renamed.SessionFilePath);
        }
    }
}
