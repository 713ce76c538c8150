/*
 * Prints each IProgress callback to standard output as one line that starts with "###" and the
 * event kind, followed by its text or labelled counters.
 */
using System;

namespace ConsoleApp1
{
    internal class ConsoleProgress : IProgress
    {
        public void OnFinalize(string text)
        {
            Console.WriteLine(String.Format("###Finalize {0}", text));
        }

        public void OnInit(string text)
        {
            Console.WriteLine(String.Format("###Initialize {0}", text));
        }

        public void OnProgress(int current, int max, string status, string subStatus)
        {
            Console.WriteLine(String.Format("###Progress Cur:{0} Max:{1} Status:{2} SubStatus:{3}", current, max, status, subStatus));
        }
    }
}
