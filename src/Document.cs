/*
 * Holds the in-memory project model, which is a tree of task nodes with dates, effort, links and
 * resource assignments plus a working calendar and resource list, and writes it into a mind-map
 * XML template. ImportHelper turns MPXJ dates, durations, constraints and relation kinds into the
 * plain values and names the model stores. XmlOutput loads the template, writes the root node into
 * its Core element and recurses through the children, then rewrites the schedule settings and
 * resource list and saves as UTF-8. Assignments are written as 1-based positions in the project's
 * resource list, so that list must hold the same objects the assignments refer to.
 */
using net.sf.mpxj;
using net.sf.mpxj.reader;
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace ConsoleApp1
{
    /// <summary>
    /// Effort is a fraction of full time, 1.0 by default; the importer sets it from assignment
    /// units, e.g. 50 percent becomes 0.5.
    /// </summary>
    internal class NodeResourceAssignment
    {
        public Resource Resource { get; set; }

        public double Effort { get; set; } = 1.0;
    }

    /// <summary>
    /// NodeID holds the other task's GUID text, and RelationType holds a name such as FinishToStart
    /// that is later written with an "mg:" prefix.
    /// </summary>
    internal class NodeRelation
    {
        public string NodeID { get; set; }

        public string RelationType { get; set; }
    }

    /// <summary>
    /// Parent is fixed at construction, and the project root is built with a null parent.
    /// DurationMeasure and WorkMeasure use 0 for hours and 1 for days, as
    /// ImportHelper.ConvertDuration sets them.
    /// </summary>
    internal class Node
    {
        public bool Expanded { get; set; } = true;

        public List<Node> Children { get; } = new List<Node>();

        public List<NodeRelation> Successors { get; } = new List<NodeRelation>();

        public List<NodeRelation> Predecessors { get; } = new List<NodeRelation>();

        public List<NodeResourceAssignment> Assignements { get; } = new List<NodeResourceAssignment>();

        public Node(Node parent)
        {
            Parent = parent;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public double Duration { get; set; }

        public int DurationMeasure { get; set; }

        public double Work { get; set; }

        public int WorkMeasure { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime FinishDate { get; set; }

        public int Complete { get; set; }

        public bool IsMileStone { get; set; }

        public string ConstraintType { get; set; }

        public DateTime? ConstraintDate { get; set; }

        public int Priority { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Exactly 100 gives Completed, exactly 0 gives Not Started, and any other value, e.g. 40,
        /// gives In Progress.
        /// </summary>
        public string Status
        {
            get
            {
                if (Complete == 100)
                {
                    return "Completed";
                }
                if (Complete == 0)
                {
                    return "Not Started";
                }
                return "In Progress";
            }
        }

        public Node Parent { get; }

        public override string ToString()
        {
            return String.Format("{0} {1} {2} {3} {4}", Name, StartDate, FinishDate, Complete, Children.Count);
        }
    }

    internal class Resource
    {
        public string Fullname { get; set; }

        public string Initials { get; set; }

        public string ID { get; set; }
    }

    internal class CalendarException
    {
        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// WorkingDays has one character per weekday starting with Sunday, 1 for working, so the
    /// default 0111110 means Monday to Friday.
    /// </summary>
    internal class Project
    {
        public DateTime StartDate { get; set; }

        public Node Root { get; } = new Node(null);

        public List<Resource> Resources = new List<Resource>();

        public string WorkingDays { get; set; } = "0111110";

        public List<CalendarException> Holidays = new List<CalendarException>();
    }

    internal static class ImportHelper
    {
        /// <summary>
        /// Reads the fields through a Java Calendar in its default time zone; Calendar.MONTH is
        /// zero-based, so 1 is added, and milliseconds are dropped.
        /// </summary>
        internal static DateTime ToDateTime(this java.util.Date javaDate)
        {
            var c = java.util.Calendar.getInstance();
            c.setTime(javaDate);
            return new DateTime(c.get(java.util.Calendar.YEAR),
                c.get(java.util.Calendar.MONTH) + 1,
                c.get(java.util.Calendar.DATE),
                c.get(java.util.Calendar.HOUR_OF_DAY),
                c.get(java.util.Calendar.MINUTE),
                c.get(java.util.Calendar.SECOND));
        }

        /// <summary>
        /// Returns the amount and a unit code, 0 for hours and 1 for days. Hours and days pass
        /// through unchanged; any other unit is converted to hours and raised to at least 1, e.g.
        /// 30 minutes becomes 0.5 hours and then 1.
        /// </summary>
        internal static Tuple<double, int> ConvertDuration(Duration duration, ProjectProperties projectProperties)
        {
            if (duration.getUnits() == TimeUnit.HOURS)
            {
                return new Tuple<double, int>(duration.getDuration(), 0);
            }
            if (duration.getUnits() == TimeUnit.DAYS)
            {
                return new Tuple<double, int>(duration.getDuration(), 1);
            }
            var hours = duration.ConvertUnits(TimeUnit.HOURS, projectProperties);
            return new Tuple<double, int>(hours.getDuration() < 1 ? 1 : hours.getDuration(), 0);
        }

        /// <summary>
        /// Manually scheduled tasks use their actual start, or the planned start when there is
        /// none, to go with the StartNoEarlierThan type ConvertConstraint gives them; other tasks
        /// use their constraint date. A missing date yields null, and SaveNodeAction then writes no
        /// ConstraintDate.
        /// </summary>
        internal static DateTime? ConvertConstraintDate(net.sf.mpxj.Task task)
        {
            java.util.Date date = null;
            if (task.getTaskMode() == TaskMode.MANUALLY_SCHEDULED)
            {
                date = task.getActualStart() ?? task.getStart();
            }
            else
            {
                date = task.getConstraintDate();
            }
            if (date == null)
                return null;
            return date.ToDateTime();
        }

        /// <summary>
        /// The three listed kinds map by name; every other value, including finish-to-start, yields
        /// FinishToStart.
        /// </summary>
        internal static string ConvertRelationType(RelationType relationType)
        {
            if (relationType == RelationType.FINISH_FINISH)
            {
                return "FinishToFinish";
            }
            if (relationType == RelationType.START_START)
            {
                return "StartToStart";
            }
            if (relationType == RelationType.START_FINISH)
            {
                return "StartToFinish";
            }
            return "FinishToStart";
        }

        /// <summary>
        /// Manual tasks map to StartNoEarlierThan regardless of their constraint type; for other
        /// tasks any constraint not matched below, including null, yields AsSoonAsPossible.
        /// </summary>
        internal static string ConvertConstraint(net.sf.mpxj.Task task)
        {
            if (task.getTaskMode() == TaskMode.MANUALLY_SCHEDULED)
            {
                return "StartNoEarlierThan";
            }
            var c = task.getConstraintType();
            if (c == ConstraintType.AS_LATE_AS_POSSIBLE)
                return "AsSoonAsPossible";
            if (c == ConstraintType.AS_SOON_AS_POSSIBLE)
                return "AsSoonAsPossible";
            if (c == ConstraintType.FINISH_NO_EARLIER_THAN)
                return "FinishNoEarlierThan";
            if (c == ConstraintType.FINISH_NO_LATER_THAN)
                return "FinishNoLaterThan";
            if (c == ConstraintType.MUST_FINISH_ON)
                return "MustFinishOn";
            if (c == ConstraintType.MUST_START_ON)
                return "MustStartOn";
            if (c == ConstraintType.START_NO_EARLIER_THAN)
                return "StartNoEarlierThan";
            if (c == ConstraintType.START_NO_LATER_THAN)
                return "StartNoLaterThan";
            return "AsSoonAsPossible";
        }
    }

    /// <summary>
    /// SaveToFile must start every use, because it sets Project and the namespace manager ns that
    /// each mg-prefixed XPath lookup in the helpers needs.
    /// </summary>
    internal class XmlOutput
    {
        private static string NSUri = "http://mindgenius.com/2010/MindMapSchema";

        private XmlDocument document;

        private string filename;

        private XmlNamespaceManager ns;

        private Project Project { get; set; }

        private List<Resource> MapResources
        {
            get { return Project.Resources; }
        }

        private string templateFilename = @"c:\work\default.xml";

        public XmlOutput(string fileName, string templateFileName)
        {
            this.filename = fileName;
            this.templateFilename = templateFileName;
            document = new XmlDocument();
        }

        /// <summary>
        /// Uses the culture-independent sortable form yyyy-MM-ddTHH:mm:ss with no offset.
        /// </summary>
        private static string DateToString(DateTime date)
        {
            return date.ToString("s", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Wraps the ID in braces and upper-cases it, e.g. ab-12 becomes {AB-12}; node IDs and link
        /// IDs both pass through here, so links match their target nodes.
        /// </summary>
        private static string IDToGUID(string id)
        {
            return String.Format("{{{0}}}", id.ToUpper());
        }

        /// <summary>
        /// Reuses an attribute that is already present, so saving over template content overwrites
        /// instead of duplicating.
        /// </summary>
        private XmlAttribute AddXmlAttribute(XmlNode xmlNode, string attrName, string attrValue)
        {
            var attr = xmlNode.Attributes.GetNamedItem(attrName) as XmlAttribute;
            if (attr == null)
            {
                attr = xmlNode.Attributes.Append(document.CreateAttribute(attrName));
            }
            attr.Value = attrValue;
            return attr;
        }

        private XmlNode CreateXmlNode(string name, XmlNodeType nodeType = XmlNodeType.Element)
        {
            return document.CreateNode(nodeType, name, NSUri);
        }

        /// <summary>
        /// With reuseExisting the first child of that name is found or created, so single-valued
        /// fields are overwritten; false always appends a new child, which repeated elements such
        /// as links, holidays and resource entries need. Setting InnerText replaces any content the
        /// child had.
        /// </summary>
        private XmlNode CreateAndSetChild(XmlNode parent, string childName, string innerText, bool reuseExisting = true)
        {
            XmlNode child;
            if (reuseExisting)
            {
                child = GetChildXmlNode(parent, childName);
            }
            else
            {
                child = CreateXmlNode(childName);
                parent.AppendChild(child);
            }
            child.InnerText = innerText;
            return child;
        }

        /// <summary>
        /// Searches direct children only, through ns; a missing child is appended when
        /// createIfmissing is true, otherwise null is returned.
        /// </summary>
        private XmlNode GetChildXmlNode(XmlNode parent, string childName, bool createIfmissing = true)
        {
            var child = parent.SelectSingleNode(childName, ns);
            if (child == null & createIfmissing)
            {
                child = CreateXmlNode(childName);
                parent.AppendChild(child);
            }
            return child;
        }

        /// <summary>
        /// Clearing first drops whatever the template or an earlier save left under Action, so the
        /// fields below are rebuilt from scratch. Measure codes 1 and 0 become Days and Hours,
        /// matching ConvertDuration.
        /// </summary>
        private void SaveNodeAction(XmlNode xmlProperties, Node node)
        {
            var xmlAction = GetChildXmlNode(xmlProperties, "mg:Action");
            xmlAction.RemoveAll();
            xmlAction.Attributes.RemoveAll();
            CreateAndSetChild(xmlAction, "mg:StartDate", DateToString(node.StartDate));
            CreateAndSetChild(xmlAction, "mg:CompletedDate", DateToString(node.FinishDate));
            CreateAndSetChild(xmlAction, "mg:Complete", node.Complete.ToString());
            CreateAndSetChild(xmlAction, "mg:DueDate", DateToString(node.DueDate));
            CreateAndSetChild(xmlAction, "mg:Status", node.Status);
            // The invariant culture keeps 1.5 from being written as 1,5.
            var tmp = CreateAndSetChild(xmlAction, "mg:Duration", node.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AddXmlAttribute(tmp, "Measure", node.DurationMeasure == 1 ? "Days" : "Hours");
            AddXmlAttribute(tmp, "Base", node.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
            tmp = CreateAndSetChild(xmlAction, "mg:Work", node.Work.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AddXmlAttribute(tmp, "Measure", node.WorkMeasure == 1 ? "Days" : "Hours");
            CreateAndSetChild(xmlAction, "mg:Priority", node.Priority.ToString());
            // E.g. StartNoEarlierThan is written as mg:StartNoEarlierThan.
            CreateAndSetChild(xmlAction, "mg:ConstraintType", String.Format("mg:{0}", node.ConstraintType));
            if (node.ConstraintDate != null)
            {
                CreateAndSetChild(xmlAction, "mg:ConstraintDate", DateToString(node.ConstraintDate.Value));
            }
            // bool.ToString gives True or False, so it is lowered.
            AddXmlAttribute(xmlAction, "Milestone", node.IsMileStone.ToString().ToLower());
        }

        private void SaveNodeTitle(XmlNode xmlProperties, Node node)
        {
            var xmlTitle = GetChildXmlNode(xmlProperties, "mg:Title");
            xmlTitle.RemoveAll();
            var xmlHtml = CreateXmlNode("mg:Html");
            // The name goes into InnerXml, so markup characters must be escaped, e.g. R&D becomes
            // R&amp;D; the preview uses InnerText, which escapes by itself.
            var nodeName = SecurityElement.Escape(node.Name);
            xmlHtml.InnerXml =
                String.Format(
                    "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head></head><body><div><span>{0}</span></div></body></html>",
                    nodeName);
            AddXmlAttribute(xmlHtml, "xml:space", "preserve");

            var xmlPreview = CreateXmlNode("mg:Preview");
            xmlPreview.InnerText = node.Name;
            AddXmlAttribute(xmlPreview, "Type", "mg:PlainText");

            xmlTitle.AppendChild(xmlHtml);
            xmlTitle.AppendChild(xmlPreview);
            xmlProperties.AppendChild(xmlTitle);
        }

        private void SaveNodeStyle(XmlNode xmlProperties, Node node)
        {
            var xmlStyle = GetChildXmlNode(xmlProperties, "mg:Style");
        }

        /// <summary>
        /// Each assignment becomes a new IndexOrName entry with the resource's 1-based position in
        /// the project list, found by reference since Resource does not override Equals; the first
        /// resource gives 1, and a resource absent from the list gives 0.
        /// </summary>
        private void SaveNodeAssignments(XmlNode xmlProperties, Node node)
        {
            var xmlResources = GetChildXmlNode(xmlProperties, "mg:Resources");
            xmlResources.RemoveAll();

            foreach (var assignment in node.Assignements)
            {
                var xmlResource = CreateAndSetChild(
                    xmlResources, "mg:IndexOrName",
                    (MapResources.IndexOf(assignment.Resource) + 1).ToString(), false);
                AddXmlAttribute(xmlResource, "TaskEffort", assignment.Effort.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Only an exact empty string skips notes; otherwise existing notes are cleared and
        /// replaced by one plain-text child.
        /// </summary>
        private void SaveNodeNotes(XmlNode xmlProperties, Node node)
        {
            if (node.Notes != String.Empty)
            {
                var xmlNotes = GetChildXmlNode(xmlProperties, "mg:Notes");
                xmlNotes.RemoveAll();
                CreateAndSetChild(xmlNotes, "mg:PlainText", node.Notes);
            }
        }

        private void SaveLinks(XmlNode xmlParent, List<NodeRelation> links)
        {
            foreach (var link in links)
            {
                var xmlLink = CreateAndSetChild(xmlParent, "mg:Link", "", false);
                AddXmlAttribute(xmlLink, "Type", String.Format("mg:{0}", link.RelationType));
                AddXmlAttribute(xmlLink, "ID", IDToGUID(link.NodeID));
            }
        }

        /// <summary>
        /// Successors go under SuccessorTaskLinks and predecessors under TaskLinks; either
        /// container is created only when its list has entries.
        /// </summary>
        private void SaveNodeLinks(XmlNode xmlProperties, Node node)
        {
            if (node.Successors.Count > 0)
            {
                var xmlLinks = GetChildXmlNode(xmlProperties, "mg:SuccessorTaskLinks");
                SaveLinks(xmlLinks, node.Successors);
            }
            if (node.Predecessors.Count > 0)
            {
                var xmlLinks = GetChildXmlNode(xmlProperties, "mg:TaskLinks");
                SaveLinks(xmlLinks, node.Predecessors);
            }
        }

        /// <summary>
        /// After the node's own attributes and properties, children are written depth-first, each
        /// into a new mg:Node appended under mg:Children in list order.
        /// </summary>
        private void SaveNode(XmlNode xmlNode, Node node)
        {
            AddXmlAttribute(xmlNode, "ID", IDToGUID(node.ID));
            AddXmlAttribute(xmlNode, "Expanded", node.Expanded.ToString().ToLower());
            var xmlProperties = GetChildXmlNode(xmlNode, "mg:Properties");
            SaveNodeTitle(xmlProperties, node);
            SaveNodeStyle(xmlProperties, node);
            SaveNodeAction(xmlProperties, node);
            SaveNodeAssignments(xmlProperties, node);
            SaveNodeNotes(xmlProperties, node);
            SaveNodeLinks(xmlProperties, node);

            if (node.Children.Count > 0)
            {
                var xmlChildren = GetChildXmlNode(xmlNode, "mg:Children");
                foreach (var child in node.Children)
                {
                    var xmlChild = CreateXmlNode("mg:Node");
                    SaveNode(xmlChild, child);
                    xmlChildren.AppendChild(xmlChild);
                }
            }
        }

        /// <summary>
        /// The template must already contain /mg:MindMap/mg:Properties/mg:MapSettings.
        /// </summary>
        private void SaveMapSettings()
        {
            var xmlMapSettings = document.SelectSingleNode("/mg:MindMap/mg:Properties/mg:MapSettings", ns);
            AddXmlAttribute(xmlMapSettings, "AutoAddAction", "true");

            var xmlSchedule = GetChildXmlNode(xmlMapSettings, "mg:WorkingSchedule");
            CreateAndSetChild(xmlSchedule, "mg:ProjectStartDate", DateToString(Project.StartDate));
            xmlSchedule.Attributes.RemoveNamedItem("Days");
            AddXmlAttribute(xmlSchedule, "Days", Project.WorkingDays);
            if (Project.Holidays.Count > 0)
            {
                var xmlHolidays = CreateAndSetChild(xmlSchedule, "mg:Holidays", "");
                foreach (var holiday in Project.Holidays)
                {
                    var xmlHoliday = CreateAndSetChild(xmlHolidays, "mg:Holiday", "", false);
                    CreateAndSetChild(xmlHoliday, "mg:Name", holiday.Name);
                    CreateAndSetChild(xmlHoliday, "mg:StartDate", DateToString(holiday.StartDate));
                    CreateAndSetChild(xmlHoliday, "mg:EndDate", DateToString(holiday.EndDate));
                }
            }
        }

        /// <summary>
        /// Resources are written in Project.Resources order, which the indexes from
        /// SaveNodeAssignments refer to; a template without MapResources gets none written.
        /// </summary>
        private void SaveMapResources()
        {
            var xmlResources = this.document.SelectSingleNode("/mg:MindMap/mg:Properties/mg:MapResources", ns);
            if (xmlResources != null)
            {
                xmlResources.RemoveAll();
                foreach (var resource in MapResources)
                {
                    var xmlResource = CreateAndSetChild(xmlResources, "mg:Resource", "", false);
                    SaveMapResource(xmlResource, resource);
                }
            }
        }

        private void SaveMapResource(XmlNode xmlResource, Resource resource)
        {
            var xmlFullName = CreateAndSetChild(xmlResource, "mg:FullName", resource.Fullname);
            AddXmlAttribute(xmlFullName, "Initials", resource.Initials);
        }

        /// <summary>
        /// The template is reloaded on every call, so an earlier save leaves nothing behind. ns is
        /// built after Load because it takes the loaded document's name table. The root fills Core,
        /// then settings and resources follow, and the result is written as unindented UTF-8.
        /// </summary>
        public void SaveToFile(Project project)
        {
            this.Project = project;
            document.Load(templateFilename);
            ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("mg", NSUri);

            var xmlCore = this.document.SelectSingleNode("/mg:MindMap/mg:Core", ns);
            SaveNode(xmlCore, Project.Root);

            SaveMapSettings();

            SaveMapResources();

            using (XmlTextWriter writer = new XmlTextWriter(this.filename, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.None;
                this.document.Save(writer);
            }
        }
    }
}
