// Stand-in for NDesk.Options, which NuGet does not serve: its OptionSet hands on to Mono.Options' OptionSet.
namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}
