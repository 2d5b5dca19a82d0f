// Stand-in for PSC Day Night Cycle (PSC.DayNightCycle): src only imports the namespace, so it holds one small type.
namespace PSC.DayNightCycle
{
    public static class DayNightCycle
    {
    }
}
