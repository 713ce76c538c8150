/*
 * Pins down the conversions ImportHelper makes from MPXJ values: duration units, scheduling
 * constraints and their dates, and link types. Tasks are built directly on the stub types by
 * setting their internal fields in object initializers. Each ProjectProperties keeps its default
 * day and week lengths.
 */
using System;
using net.sf.mpxj;
using Xunit;

namespace ConsoleApp1.Tests
{
    public class ImportHelperTests
    {
        /// <summary>
        /// Gives 08:00 on the given day of January 2027, so Date(9) and Date(4) differ only in the
        /// day.
        /// </summary>
        private static java.util.Date Date(int day)
        {
            return new java.util.Date(new DateTime(2027, 1, day, 8, 0, 0));
        }

        /// <summary>
        /// Each case gives a value and a measure code. Hours and days keep their value, with
        /// measure 0 and 1. One week becomes 40 hours, since the default week is 2400 minutes. A
        /// 15-minute duration is expected as 1.0 hours, not the 0.25 that a plain conversion gives.
        /// </summary>
        [Theory]
        [InlineData(16.0, TimeUnit.HOURS, 16.0, 0)]
        [InlineData(2.0, TimeUnit.DAYS, 2.0, 1)]
        [InlineData(1.0, TimeUnit.WEEKS, 40.0, 0)]
        [InlineData(15.0, TimeUnit.MINUTES, 1.0, 0)]
        public void ConvertDurationKeepsHoursAndDaysAndGivesOtherUnitsInHours(double duration, TimeUnit units, double expected, int measure)
        {
            var converted = ImportHelper.ConvertDuration(new Duration(duration, units), new ProjectProperties());

            Assert.Equal(expected, converted.Item1);
            Assert.Equal(measure, converted.Item2);
        }

        [Fact]
        public void ManuallyScheduledTaskStartsNoEarlierThanItsActualStartElseItsStart()
        {
            // A manually scheduled task's MUST_FINISH_ON on the 9th is expected to become
            // StartNoEarlierThan, dated at the task's start on the 4th. Once an actual start on
            // the 5th is set, that date is used instead.
            var task = new net.sf.mpxj.Task()
            {
                taskMode = TaskMode.MANUALLY_SCHEDULED,
                constraintType = ConstraintType.MUST_FINISH_ON,
                constraintDate = Date(9),
                start = Date(4),
            };

            Assert.Equal("StartNoEarlierThan", ImportHelper.ConvertConstraint(task));
            Assert.Equal(new DateTime(2027, 1, 4, 8, 0, 0), ImportHelper.ConvertConstraintDate(task));
            task.actualStart = Date(5);
            Assert.Equal(new DateTime(2027, 1, 5, 8, 0, 0), ImportHelper.ConvertConstraintDate(task));
        }

        [Theory]
        [InlineData(ConstraintType.AS_SOON_AS_POSSIBLE, "AsSoonAsPossible")]
        [InlineData(ConstraintType.MUST_START_ON, "MustStartOn")]
        [InlineData(ConstraintType.MUST_FINISH_ON, "MustFinishOn")]
        [InlineData(ConstraintType.START_NO_EARLIER_THAN, "StartNoEarlierThan")]
        [InlineData(ConstraintType.START_NO_LATER_THAN, "StartNoLaterThan")]
        [InlineData(ConstraintType.FINISH_NO_EARLIER_THAN, "FinishNoEarlierThan")]
        [InlineData(ConstraintType.FINISH_NO_LATER_THAN, "FinishNoLaterThan")]
        public void AutomaticTaskKeepsItsConstraint(ConstraintType constraintType, string expected)
        {
            // The task mode left at its default is AUTO_SCHEDULED, so the constraint date on the
            // 9th is expected here rather than the start on the 4th.
            var task = new net.sf.mpxj.Task() { constraintType = constraintType, constraintDate = Date(9), start = Date(4) };

            Assert.Equal(expected, ImportHelper.ConvertConstraint(task));
            Assert.Equal(new DateTime(2027, 1, 9, 8, 0, 0), ImportHelper.ConvertConstraintDate(task));
        }

        /// <summary>
        /// Each MPXJ link type maps to its two ends joined by To.
        /// </summary>
        [Theory]
        [InlineData(RelationType.FINISH_FINISH, "FinishToFinish")]
        [InlineData(RelationType.FINISH_START, "FinishToStart")]
        [InlineData(RelationType.START_FINISH, "StartToFinish")]
        [InlineData(RelationType.START_START, "StartToStart")]
        public void ConvertRelationTypeNamesEachLinkType(RelationType relationType, string expected)
        {
            Assert.Equal(expected, ImportHelper.ConvertRelationType(relationType));
        }
    }
}
