// Stand-in for MPXJ's enumerations (net.sf.mpxj), with the codes of Microsoft Project XML where it has them.
namespace net.sf.mpxj
{
    /// <summary>
    /// Holds only five of MPXJ's time units; MPXJ also has years and the elapsed units, which are
    /// absent here.
    /// </summary>
    public enum TimeUnit
    {
        MINUTES,
        HOURS,
        DAYS,
        WEEKS,
        MONTHS
    }

    public enum TaskMode
    {
        AUTO_SCHEDULED,
        MANUALLY_SCHEDULED
    }

    public enum RelationType
    {
        FINISH_FINISH,
        FINISH_START,
        START_FINISH,
        START_START
    }

    public enum ConstraintType
    {
        AS_SOON_AS_POSSIBLE,
        AS_LATE_AS_POSSIBLE,
        MUST_START_ON,
        MUST_FINISH_ON,
        START_NO_EARLIER_THAN,
        START_NO_LATER_THAN,
        FINISH_NO_EARLIER_THAN,
        FINISH_NO_LATER_THAN
    }

    public enum Day
    {
        SUNDAY = 1,
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY
    }
}
