/*
 * Reads a project file with an MPXJ reader chosen from the file name and copies it into a Project
 * model. Load builds a fresh Project, picks the top task, converts it and its whole subtree
 * depth-first into Nodes while collecting resources as assignments reference them, and then copies
 * the default calendar's working days and exceptions.
 */
using net.sf.mpxj;
using net.sf.mpxj.reader;
using System.Collections.Generic;

namespace ConsoleApp1
{
    internal class ProjectImporter
    {
        private ProjectFile projectFile;
        private int totalTasks;

        /// <summary>
        /// Sunday-first, matching the order of the WorkingDays string.
        /// </summary>
        private net.sf.mpxj.Day[] days = new net.sf.mpxj.Day[] { net.sf.mpxj.Day.SUNDAY, net.sf.mpxj.Day.MONDAY, net.sf.mpxj.Day.TUESDAY, net.sf.mpxj.Day.WEDNESDAY, net.sf.mpxj.Day.THURSDAY, net.sf.mpxj.Day.FRIDAY, net.sf.mpxj.Day.SATURDAY };

        /// <summary>
        /// The first top-level task, or its only child when it has exactly one, descending just one
        /// level; the file must hold at least one task.
        /// </summary>
        private net.sf.mpxj.Task ProjectRoot
        {
            get
            {
                var child = projectFile.getChildTasks().get(0) as net.sf.mpxj.Task;
                if (child.getChildTasks().size() == 1)
                {
                    child = child.getChildTasks().get(0) as net.sf.mpxj.Task;
                }
                return child;
            }
        }

        /// <summary>
        /// Each weekday adds 1 or 0 from the default calendar, e.g. a Monday-to-Friday calendar
        /// gives 0111110; each calendar exception becomes a holiday with its name and range.
        /// </summary>
        private void ImportWorkingSchedule()
        {
            Project.StartDate = projectFile.getProjectProperties().getStartDate().ToDateTime();

            var workingDays = "";
            foreach (var item in days)
            {
                workingDays += projectFile.getDefaultCalendar().IsWorkingDay(item) ? "1" : "0";
            }
            Project.WorkingDays = workingDays;

            var exceptions = projectFile.getDefaultCalendar().getCalendarExceptions().iterator();
            while (exceptions.hasNext())
            {
                var exception = exceptions.next() as net.sf.mpxj.ProjectCalendarException;
                Project.Holidays.Add(new CalendarException()
                {
                    Name = exception.getName(),
                    StartDate = exception.getFromDate().ToDateTime(),
                    EndDate = exception.getToDate().ToDateTime(),
                });
            }
        }

        /// <summary>
        /// Assignments without a resource are skipped. Resources are matched by GUID text, so each
        /// appears once in the project list and every assignment shares that object, which
        /// XmlOutput needs to find its index. Units are percentages, e.g. 100 gives effort 1.0.
        /// </summary>
        private void ImportTaskResources(net.sf.mpxj.Task task, Node node)
        {
            var resIt = task.getResourceAssignments().iterator();
            while (resIt.hasNext())
            {
                var assignment = resIt.next() as net.sf.mpxj.ResourceAssignment;
                if (assignment.getResource() != null)
                {
                    string resourceId = assignment.getResource().getGUID().ToString();
                    var res = Resources.Find(r => r.ID == resourceId);
                    if (res == null)
                    {
                        res = new Resource()
                        {
                            ID = resourceId,
                            Fullname = assignment.getResource().getName(),
                            Initials = assignment.getResource().getInitials(),
                        };
                        Resources.Add(res);
                    }

                    node.Assignements.Add(new NodeResourceAssignment()
                    {
                        Resource = res,
                        Effort = assignment.getUnits().doubleValue() / 100.0,
                    });
                }
            }
        }

        /// <summary>
        /// Each relation is stored under the GUID of its target task with its type converted to a
        /// name.
        /// </summary>
        private void ImportTaskLinks(net.sf.mpxj.Task task, Node node)
        {
            var preIt = task.getPredecessors().iterator();
            while (preIt.hasNext())
            {
                var pre = preIt.next() as net.sf.mpxj.Relation;
                node.Predecessors.Add(new NodeRelation()
                {
                    NodeID = pre.getTargetTask().getGUID().ToString(),
                    RelationType = ImportHelper.ConvertRelationType(pre.getType()),
                });
            }
            var sucIt = task.getSuccessors().iterator();
            while (sucIt.hasNext())
            {
                var suc = sucIt.next() as net.sf.mpxj.Relation;
                node.Successors.Add(new NodeRelation()
                {
                    NodeID = suc.getTargetTask().getGUID().ToString(),
                    RelationType = ImportHelper.ConvertRelationType(suc.getType()),
                });
            }
        }

        /// <summary>
        /// Each child node is filled completely before it is added to Children, and keeps a link to
        /// its parent.
        /// </summary>
        private void ImportProjectTask(net.sf.mpxj.Task task, Node node)
        {
            node.Name = task.getName();
            node.ID = task.getGUID().ToString();
            node.Expanded = task.getExpanded();
            // The actual start wins over the planned start.
            node.StartDate = task.getActualStart() == null ? task.getStart().ToDateTime() : task.getActualStart().ToDateTime();
            // Without any finish the node ends on its start date and DueDate keeps its default;
            // otherwise the actual finish wins over the planned one, and DueDate is the planned
            // finish.
            if (task.getActualFinish() == null && task.getFinish() == null)
            {
                node.FinishDate = node.StartDate;
            }
            else
            {
                node.FinishDate = task.getActualFinish() == null ? task.getFinish().ToDateTime() : task.getActualFinish().ToDateTime();
                node.DueDate = task.getFinish().ToDateTime();
            }

            // Percent complete is truncated, e.g. 62.5 becomes 62.
            node.Complete = task.getPercentageComplete().intValue();
            var durationPair = ImportHelper.ConvertDuration(task.getDuration(), projectFile.getProjectProperties());
            node.Duration = durationPair.Item1;
            node.DurationMeasure = durationPair.Item2;
            var workPair = ImportHelper.ConvertDuration(task.getWork(), projectFile.getProjectProperties());
            node.Work = workPair.Item1;
            node.WorkMeasure = workPair.Item2;
            node.IsMileStone = task.getMilestone();
            // Priority stays 0 when the task has none.
            if (task.getPriority() != null)
                node.Priority = task.getPriority().getValue();
            node.ConstraintType = ImportHelper.ConvertConstraint(task);
            node.ConstraintDate = ImportHelper.ConvertConstraintDate(task);
            node.Notes = task.getNotes();
            

            ImportTaskResources(task, node);
            ImportTaskLinks(task, node);

            var it = task.getChildTasks().iterator();
            while (it.hasNext())
            {
                var child = it.next() as net.sf.mpxj.Task;
                var childNode = new Node(node);
                ImportProjectTask(child, childNode);
                node.Children.Add(childNode);
            }
        }

        /// <summary>
        /// Project must exist before the task import, because Root and Resources read through it;
        /// the calendar follows the task tree. Each call replaces the previous Project.
        /// </summary>
        public void Load(string filename)
        {
            Project = new Project();
            var reader = ProjectReaderUtility.getProjectReader(filename);
            projectFile = reader.read(filename);
            totalTasks = projectFile.getTasks().size();
            ImportProjectTask(ProjectRoot, Root);
            ImportWorkingSchedule();
        }

        public Node Root { get { return Project.Root; } }
        public List<Resource> Resources { get { return Project.Resources; } }

        public Project Project { get; private set; }
    }
}
