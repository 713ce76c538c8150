// Stand-in for MPXJ's readers (net.sf.mpxj.reader): reads Microsoft Project XML plans (MSPDI) only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using java.util;

namespace net.sf.mpxj.reader
{
    public class ProjectReaderUtility
    {
        /// <summary>
        /// Chooses by extension alone and accepts only names ending in .xml, throwing
        /// NotSupportedException otherwise; MPXJ's utility also returns readers for other formats
        /// such as .mpp and .mpx.
        /// </summary>
        public static ProjectReader getProjectReader(string name)
        {
            if (!name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(String.Format("Cannot read {0}: only Microsoft Project XML plans (.xml) are read here", name));
            }
            return new ProjectReader();
        }
    }

    public class ProjectReader
    {
        private static XNamespace NS = "http://schemas.microsoft.com/project";

        public ProjectFile read(string name)
        {
            var xmlProject = XDocument.Load(name).Root;
            var file = new ProjectFile();
            var properties = file.projectProperties;
            properties.startDate = ToDate(xmlProject.Element(NS + "StartDate"));
            properties.minutesPerDay = (double?)xmlProject.Element(NS + "MinutesPerDay") ?? properties.minutesPerDay;
            properties.minutesPerWeek = (double?)xmlProject.Element(NS + "MinutesPerWeek") ?? properties.minutesPerWeek;
            properties.daysPerMonth = (double?)xmlProject.Element(NS + "DaysPerMonth") ?? properties.daysPerMonth;

            var calendarUID = (string)xmlProject.Element(NS + "CalendarUID");
            var xmlCalendar = xmlProject.Elements(NS + "Calendars").Elements(NS + "Calendar")
                .FirstOrDefault(c => (string)c.Element(NS + "UID") == calendarUID);
            if (xmlCalendar != null)
            {
                file.defaultCalendar = ReadCalendar(xmlCalendar);
            }

            var tasks = new Dictionary<string, Task>();
            var parents = new Stack<Tuple<int, Task>>();
            var xmlTasks = xmlProject.Elements(NS + "Tasks").Elements(NS + "Task").ToList();
            foreach (var xmlTask in xmlTasks)
            {
                var task = ReadTask(xmlTask, properties);
                var level = (int?)xmlTask.Element(NS + "OutlineLevel") ?? 1;
                while (parents.Count > 0 && parents.Peek().Item1 >= level)
                {
                    parents.Pop();
                }
                (parents.Count == 0 ? file.childTasks : parents.Peek().Item2.childTasks).add(task);
                parents.Push(new Tuple<int, Task>(level, task));
                file.tasks.add(task);
                tasks[(string)xmlTask.Element(NS + "UID")] = task;
            }

            foreach (var xmlTask in xmlTasks)
            {
                var task = tasks[(string)xmlTask.Element(NS + "UID")];
                // The lag on a PredecessorLink is not read, so each link carries only its type;
                // MPXJ's reader keeps the lag as well.
                foreach (var xmlLink in xmlTask.Elements(NS + "PredecessorLink"))
                {
                    var predecessor = tasks[(string)xmlLink.Element(NS + "PredecessorUID")];
                    var type = (RelationType)((int?)xmlLink.Element(NS + "Type") ?? 1);
                    task.predecessors.add(new Relation() { targetTask = predecessor, type = type });
                    predecessor.successors.add(new Relation() { targetTask = task, type = type });
                }
            }

            var resources = new Dictionary<string, Resource>();
            foreach (var xmlResource in xmlProject.Elements(NS + "Resources").Elements(NS + "Resource"))
            {
                resources[(string)xmlResource.Element(NS + "UID")] = new Resource()
                {
                    guid = ToGuid(xmlResource.Element(NS + "GUID")),
                    name = (string)xmlResource.Element(NS + "Name"),
                    initials = (string)xmlResource.Element(NS + "Initials"),
                };
            }

            foreach (var xmlAssignment in xmlProject.Elements(NS + "Assignments").Elements(NS + "Assignment"))
            {
                Resource resource;
                resources.TryGetValue((string)xmlAssignment.Element(NS + "ResourceUID"), out resource);
                tasks[(string)xmlAssignment.Element(NS + "TaskUID")].resourceAssignments.add(new ResourceAssignment()
                {
                    resource = resource,
                    units = ((double?)xmlAssignment.Element(NS + "Units") ?? 1) * 100,
                });
            }
            return file;
        }

        /// <summary>
        /// Reads only this calendar's weekday flags and exceptions; MPXJ also follows a
        /// BaseCalendarUID so that a calendar inherits days from its base calendar.
        /// </summary>
        private static ProjectCalendar ReadCalendar(XElement xmlCalendar)
        {
            var calendar = new ProjectCalendar();
            foreach (var xmlDay in xmlCalendar.Elements(NS + "WeekDays").Elements(NS + "WeekDay"))
            {
                var day = (int)xmlDay.Element(NS + "DayType");
                if (day >= 1 && day <= 7)
                {
                    calendar.workingDays[day - 1] = (bool)xmlDay.Element(NS + "DayWorking");
                }
            }
            foreach (var xmlException in xmlCalendar.Elements(NS + "Exceptions").Elements(NS + "Exception"))
            {
                var xmlPeriod = xmlException.Element(NS + "TimePeriod");
                calendar.calendarExceptions.add(new ProjectCalendarException()
                {
                    name = (string)xmlException.Element(NS + "Name"),
                    fromDate = ToDate(xmlPeriod.Element(NS + "FromDate")),
                    toDate = ToDate(xmlPeriod.Element(NS + "ToDate")),
                });
            }
            return calendar;
        }

        /// <summary>
        /// Fills only the fields that this stub's Task declares; MPXJ's reader also reads others,
        /// such as costs, baselines and extended attributes.
        /// </summary>
        private static Task ReadTask(XElement xmlTask, ProjectProperties properties)
        {
            var priority = (int?)xmlTask.Element(NS + "Priority");
            return new Task()
            {
                name = (string)xmlTask.Element(NS + "Name"),
                guid = ToGuid(xmlTask.Element(NS + "GUID")),
                start = ToDate(xmlTask.Element(NS + "Start")),
                finish = ToDate(xmlTask.Element(NS + "Finish")),
                actualStart = ToDate(xmlTask.Element(NS + "ActualStart")),
                actualFinish = ToDate(xmlTask.Element(NS + "ActualFinish")),
                percentComplete = (double?)xmlTask.Element(NS + "PercentComplete") ?? 0,
                duration = ToDuration(xmlTask.Element(NS + "Duration"), ToTimeUnit((int?)xmlTask.Element(NS + "DurationFormat") ?? 0), properties),
                work = ToDuration(xmlTask.Element(NS + "Work"), TimeUnit.HOURS, properties),
                milestone = (bool?)xmlTask.Element(NS + "Milestone") ?? false,
                priority = priority == null ? null : new Priority() { value = priority.Value },
                taskMode = (bool?)xmlTask.Element(NS + "Manual") == true ? TaskMode.MANUALLY_SCHEDULED : TaskMode.AUTO_SCHEDULED,
                constraintType = (ConstraintType)((int?)xmlTask.Element(NS + "ConstraintType") ?? 0),
                constraintDate = ToDate(xmlTask.Element(NS + "ConstraintDate")),
                notes = (string)xmlTask.Element(NS + "Notes") ?? "",
            };
        }

        private static TimeUnit ToTimeUnit(int durationFormat)
        {
            switch (durationFormat > 32 ? durationFormat - 32 : durationFormat)
            {
                case 3: return TimeUnit.MINUTES;
                case 7: return TimeUnit.DAYS;
                case 9: return TimeUnit.WEEKS;
                case 11: return TimeUnit.MONTHS;
                default: return TimeUnit.HOURS;
            }
        }

        private static Duration ToDuration(XElement xmlPeriod, TimeUnit units, ProjectProperties properties)
        {
            var minutes = xmlPeriod == null ? 0 : ((TimeSpan)xmlPeriod).TotalMinutes;
            return new Duration(minutes, TimeUnit.MINUTES).ConvertUnits(units, properties);
        }

        private static Guid ToGuid(XElement xmlGuid)
        {
            return xmlGuid == null ? Guid.Empty : Guid.Parse(xmlGuid.Value);
        }

        private static Date ToDate(XElement xmlDate)
        {
            return xmlDate == null ? null : new Date(DateTime.Parse(xmlDate.Value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
