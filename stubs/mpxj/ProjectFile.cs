// Stand-in for MPXJ's project file, its properties and its calendar (net.sf.mpxj), as read from Microsoft Project XML.
using java.util;

namespace net.sf.mpxj
{
    public class ProjectFile
    {
        internal List childTasks = new List();
        internal List tasks = new List();
        internal ProjectProperties projectProperties = new ProjectProperties();
        internal ProjectCalendar defaultCalendar;

        public List getChildTasks()
        {
            return childTasks;
        }

        public List getTasks()
        {
            return tasks;
        }

        public ProjectProperties getProjectProperties()
        {
            return projectProperties;
        }

        public ProjectCalendar getDefaultCalendar()
        {
            return defaultCalendar;
        }
    }

    public class ProjectProperties
    {
        internal Date startDate;
        internal double minutesPerDay = 480;
        internal double minutesPerWeek = 2400;
        internal double daysPerMonth = 20;

        /// <summary>
        /// Gives null when the plan has no StartDate element; MPXJ's ProjectProperties instead
        /// falls back to the earliest task start.
        /// </summary>
        public Date getStartDate()
        {
            return startDate;
        }
    }

    public class ProjectCalendar
    {
        internal bool[] workingDays = { false, true, true, true, true, true, false };
        internal List calendarExceptions = new List();

        public bool IsWorkingDay(Day day)
        {
            return workingDays[(int)day - 1];
        }

        public List getCalendarExceptions()
        {
            return calendarExceptions;
        }
    }

    public class ProjectCalendarException
    {
        internal string name;
        internal Date fromDate;
        internal Date toDate;

        public string getName()
        {
            return name;
        }

        public Date getFromDate()
        {
            return fromDate;
        }

        public Date getToDate()
        {
            return toDate;
        }
    }
}
