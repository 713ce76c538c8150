/*
 * Checks the plan-to-mind-map conversion from end to end. One test loads a sample Microsoft
 * Project XML plan with ProjectImporter, writes it through XmlOutput with a template, and reads
 * the mind map back with XPath in the mg namespace to check the outline, task dates, links,
 * resources and working schedule. Another starts the built program as a child process and checks
 * how it refuses a command line that has no output file. The third writes a small three-level plan
 * to a temporary file and checks which task the importer takes as its root.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using ConsoleApp1;
using Xunit;

namespace ConsoleApp1.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Resolves a name against the folder the test assembly runs from, so the sample plan, the
        /// template and the program's assembly must be copied there by the build.
        /// </summary>
        private static string DataFile(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, name);
        }

        /// <summary>
        /// Builds a one-line picture of the outline by recursion. A node with no child nodes gives
        /// its title alone; any other node gives its title followed by its children's pictures in
        /// document order, comma-separated inside parentheses. So a root whose children are Prepare
        /// (holding two tasks) and Move day gives Office move(Prepare(Survey rooms,Book
        /// movers),Move day).
        /// </summary>
        private static string Titles(XmlNode xmlNode, XmlNamespaceManager ns)
        {
            // If a node has no Title Preview, SelectSingleNode gives null and the test fails with
            // a NullReferenceException.
            var title = xmlNode.SelectSingleNode("mg:Properties/mg:Title/mg:Preview", ns).InnerText;
            var children = xmlNode.SelectNodes("mg:Children/mg:Node", ns).Cast<XmlNode>().Select(c => Titles(c, ns)).ToList();
            return children.Count == 0 ? title : String.Format("{0}({1})", title, String.Join(",", children));
        }

        [Fact]
        public void ConvertsPlanIntoMap()
        {
            var output = Path.GetTempFileName();
            var importer = new ProjectImporter();
            importer.Load(DataFile("data/plan.xml"));
            var culture = CultureInfo.CurrentCulture;
            // The save runs under de-DE, where the decimal separator is a comma, so the assertions
            // on 7.5, 1.5 and 0.5 below would fail if the writer formatted numbers with the
            // current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new XmlOutput(output, DataFile("default.xml")).SaveToFile(importer.Project);
            }
            finally
            {
                // Restored in finally so that a failing save does not leave the test thread in
                // de-DE for later code.
                CultureInfo.CurrentCulture = culture;
            }

            var map = new XmlDocument();
            map.Load(output);
            var ns = new XmlNamespaceManager(map.NameTable);
            ns.AddNamespace("mg", "http://mindgenius.com/2010/MindMapSchema");
            // Throws NullReferenceException, which fails the test, when the path selects nothing.
            Func<string, string> text = path => map.SelectSingleNode(path, ns).InnerText;

            Assert.Equal("Office move(Prepare(Survey rooms,Book movers),Move day)", Titles(map.SelectSingleNode("/mg:MindMap/mg:Core", ns), ns));
            // Nodes are found by their ID attribute, which holds a task GUID in braces.
            var survey = "//mg:Node[@ID='{0A000000-0000-4000-8000-000000000002}']/mg:Properties/";
            Assert.Equal("2027-01-04T09:00:00", text(survey + "mg:Action/mg:StartDate"));
            Assert.Equal("2027-01-04T16:00:00", text(survey + "mg:Action/mg:CompletedDate"));
            Assert.Equal("2027-01-04T17:00:00", text(survey + "mg:Action/mg:DueDate"));
            Assert.Equal("Days", text(survey + "mg:Action/mg:Duration/@Measure"));
            Assert.Equal("Measure every desk.", text(survey + "mg:Notes/mg:PlainText"));
            Assert.Equal("7.5", text(survey + "mg:Action/mg:Work"));
            var prepare = "//mg:Node[@ID='{0A000000-0000-4000-8000-000000000001}']/mg:Properties/";
            // The Duration value and its Base attribute are joined with a space so that one
            // assertion checks both.
            Assert.Equal("1.5 1.5", text(prepare + "mg:Action/mg:Duration") + " " + text(prepare + "mg:Action/mg:Duration/@Base"));
            var movers = "//mg:Node[@ID='{0A000000-0000-4000-8000-000000000003}']/mg:Properties/";
            Assert.Equal("Hours", text(movers + "mg:Action/mg:Duration/@Measure"));
            // The link type keeps its mg: prefix in the attribute text, and the link's ID points
            // at the Survey rooms node checked above.
            Assert.Equal("mg:FinishToStart", text(movers + "mg:TaskLinks/mg:Link/@Type"));
            Assert.Equal("{0A000000-0000-4000-8000-000000000002}", text(movers + "mg:TaskLinks/mg:Link/@ID"));
            Assert.Equal("2", text(movers + "mg:Resources/mg:IndexOrName"));
            Assert.Equal("0.5", text(movers + "mg:Resources/mg:IndexOrName/@TaskEffort"));

            var schedule = "/mg:MindMap/mg:Properties/mg:MapSettings/mg:WorkingSchedule/";
            // A string of seven 0/1 flags, one per weekday.
            Assert.Equal("0111111", text(schedule + "@Days"));
            Assert.Equal("2027-01-04T08:00:00", text(schedule + "mg:ProjectStartDate"));
            Assert.Equal("Epiphany", text(schedule + "mg:Holidays/mg:Holiday/mg:Name"));
            Assert.Equal("2027-01-06T00:00:00", text(schedule + "mg:Holidays/mg:Holiday/mg:StartDate"));
            var resources = map.SelectNodes("/mg:MindMap/mg:Properties/mg:MapResources/mg:Resource/mg:FullName", ns).Cast<XmlNode>();
            // Each resource is checked as its full name plus its Initials attribute, in the order
            // the map lists them.
            Assert.Equal(new[] { "Anna Berg AB", "Tom Lee TL" }, resources.Select(r => r.InnerText + " " + r.Attributes["Initials"].Value));
        }

        [Fact]
        public void RefusesCommandLineWithoutOutput()
        {
            // Both streams are redirected so the child's output stays out of the test runner's
            // console; only standard error is read.
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // dotnet is given the program's assembly from the test output folder, then -in and
            // -template, but no -out.
            start.ArgumentList.Add(DataFile("ConsoleApp1.dll"));
            start.ArgumentList.Add("-in=" + DataFile("data/plan.xml"));
            start.ArgumentList.Add("-template=" + DataFile("default.xml"));
            using (var process = Process.Start(start))
            {
                // Standard error is read to its end before WaitForExit, the order .NET documents
                // to keep a child from blocking on a full pipe while the parent waits.
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(1, process.ExitCode);
                // Trim drops surrounding whitespace, such as the line break that ends the written
                // message.
                Assert.Equal("Missing required option -out=OUTPUTFILE", error.Trim());
            }
        }

        [Fact]
        public void SummaryTaskWithSingleChildGivesThatChildAsRoot()
        {
            // A fresh GUID name keeps the plan from colliding with other files in the shared temp
            // folder.
            var plan = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Outline levels 0, 1 and 2 make Summary a top-level task, Only its single child, and
            // Step the child of Only. The assertions expect the importer to pass over Summary and
            // take Only as the root.
            File.WriteAllText(plan,
                "<Project xmlns='http://schemas.microsoft.com/project'><StartDate>2027-01-04T08:00:00</StartDate><CalendarUID>1</CalendarUID>" +
                "<Calendars><Calendar><UID>1</UID></Calendar></Calendars><Tasks>" +
                "<Task><UID>0</UID><GUID>0A000000-0000-4000-8000-000000000000</GUID><Name>Summary</Name><OutlineLevel>0</OutlineLevel><Start>2027-01-04T08:00:00</Start></Task>" +
                "<Task><UID>1</UID><GUID>0A000000-0000-4000-8000-000000000001</GUID><Name>Only</Name><OutlineLevel>1</OutlineLevel><Start>2027-01-04T08:00:00</Start></Task>" +
                "<Task><UID>2</UID><GUID>0A000000-0000-4000-8000-000000000002</GUID><Name>Step</Name><OutlineLevel>2</OutlineLevel><Start>2027-01-04T08:00:00</Start></Task>" +
                "</Tasks></Project>");
            var importer = new ProjectImporter();
            importer.Load(plan);

            Assert.Equal("Only", importer.Root.Name);
            Assert.Equal("Step", importer.Root.Children.Single().Name);
        }
    }
}
