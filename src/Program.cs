/*
 * Command-line entry point that reads input, template and output paths, imports the input project
 * and writes it into a copy of the template as XML. Any failure, including a missing option,
 * prints only the exception message to standard error and exits with code 1; success exits with 0.
 */
using System;
using NDesk.Options;

namespace ConsoleApp1
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            string inputFilename = null;
            string outputFilename = null;
            string templateFilename = null;

            try
            {
                // Each option takes a short or long name and needs a value, e.g. -i FILE or
                // --in=FILE; a repeated option keeps its last value.
                var p = new OptionSet()
                {
                    { "i|in=", v => inputFilename = v},
                    { "t|template=", v => templateFilename = v},
                    { "o|out=", v => outputFilename = v}
                };
                p.Parse(args);

                if (inputFilename == null)
                {
                    throw new InvalidOperationException("Missing required option -in=INPUTFILE");
                }

                if (outputFilename == null)
                {
                    throw new InvalidOperationException("Missing required option -out=OUTPUTFILE");
                }
                if (templateFilename == null)
                {
                    throw new InvalidOperationException("Missing required option -template=TEMPLATE");
                }
                IProgress progress = new ConsoleProgress();
                progress.OnInit(String.Format("Importing file {0}", inputFilename));

                var importer = new ProjectImporter();
                importer.Load(inputFilename);

                var exporter = new XmlOutput(outputFilename, templateFilename);
                progress.OnFinalize("Saving file");
                exporter.SaveToFile(importer.Project);
                Environment.Exit(0);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Environment.Exit(1);
            }
        }
    }
}
