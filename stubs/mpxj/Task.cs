// Stand-in for MPXJ's task, resource, assignment, link, duration and priority (net.sf.mpxj), as read from Microsoft Project XML.
using System;
using java.util;

namespace net.sf.mpxj
{
    public class Task
    {
        internal string name;
        internal Guid guid;
        internal Date start;
        internal Date finish;
        internal Date actualStart;
        internal Date actualFinish;
        internal double percentComplete;
        internal Duration duration;
        internal Duration work;
        internal bool milestone;
        internal Priority priority;
        internal TaskMode taskMode;
        internal ConstraintType constraintType;
        internal Date constraintDate;
        internal string notes = "";
        internal List childTasks = new List();
        internal List resourceAssignments = new List();
        internal List predecessors = new List();
        internal List successors = new List();

        public string getName()
        {
            return name;
        }

        /// <summary>
        /// Gives a System.Guid, where MPXJ under IKVM gives a java.util.UUID.
        /// </summary>
        public Guid getGUID()
        {
            return guid;
        }

        /// <summary>
        /// Always true here, whatever the plan holds; MPXJ gives the task's stored expanded flag.
        /// </summary>
        public bool getExpanded()
        {
            return true;
        }

        public Date getStart()
        {
            return start;
        }

        public Date getFinish()
        {
            return finish;
        }

        public Date getActualStart()
        {
            return actualStart;
        }

        public Date getActualFinish()
        {
            return actualFinish;
        }

        public Number getPercentageComplete()
        {
            return new Number(percentComplete);
        }

        public Duration getDuration()
        {
            return duration;
        }

        public Duration getWork()
        {
            return work;
        }

        public bool getMilestone()
        {
            return milestone;
        }

        public Priority getPriority()
        {
            return priority;
        }

        public TaskMode getTaskMode()
        {
            return taskMode;
        }

        public ConstraintType getConstraintType()
        {
            return constraintType;
        }

        public Date getConstraintDate()
        {
            return constraintDate;
        }

        public string getNotes()
        {
            return notes;
        }

        public List getChildTasks()
        {
            return childTasks;
        }

        public List getResourceAssignments()
        {
            return resourceAssignments;
        }

        public List getPredecessors()
        {
            return predecessors;
        }

        public List getSuccessors()
        {
            return successors;
        }
    }

    public class Resource
    {
        internal Guid guid;
        internal string name;
        internal string initials;

        public Guid getGUID()
        {
            return guid;
        }

        public string getName()
        {
            return name;
        }

        public string getInitials()
        {
            return initials;
        }
    }

    public class ResourceAssignment
    {
        internal Resource resource;
        internal double units;

        public Resource getResource()
        {
            return resource;
        }

        public Number getUnits()
        {
            return new Number(units);
        }
    }

    /// <summary>
    /// Carries only a target task and a type; MPXJ's Relation also carries the link's lag.
    /// </summary>
    public class Relation
    {
        internal Task targetTask;
        internal RelationType type;

        public Task getTargetTask()
        {
            return targetTask;
        }

        public RelationType getType()
        {
            return type;
        }
    }

    public class Priority
    {
        internal int value;

        public int getValue()
        {
            return value;
        }
    }

    public class Duration
    {
        private double duration;
        private TimeUnit units;

        internal Duration(double duration, TimeUnit units)
        {
            this.duration = duration;
            this.units = units;
        }

        public double getDuration()
        {
            return duration;
        }

        public TimeUnit getUnits()
        {
            return units;
        }

        public Duration ConvertUnits(TimeUnit type, ProjectProperties properties)
        {
            return new Duration(duration * MinutesPer(units, properties) / MinutesPer(type, properties), type);
        }

        private static double MinutesPer(TimeUnit units, ProjectProperties properties)
        {
            switch (units)
            {
                case TimeUnit.MINUTES: return 1;
                case TimeUnit.HOURS: return 60;
                case TimeUnit.DAYS: return properties.minutesPerDay;
                case TimeUnit.WEEKS: return properties.minutesPerWeek;
                default: return properties.minutesPerDay * properties.daysPerMonth;
            }
        }
    }
}
