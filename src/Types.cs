/*
 * Callbacks that report the start, per-step progress and end of work.
 */
namespace ConsoleApp1
{
    internal interface IProgress
    {
        void OnInit(string text);

        void OnProgress(int current, int max, string status, string subStatus);

        void OnFinalize(string text);
    }
}
