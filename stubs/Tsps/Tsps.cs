// Stand-in for Thinksquirrel (Thinksquirrel.Tsps): src only imports the namespace, so it holds one small type.
namespace Thinksquirrel.Tsps
{
    public static class Tsps
    {
    }
}
