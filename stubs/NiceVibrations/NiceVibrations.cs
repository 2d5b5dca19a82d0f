// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations): src only imports the namespace, so it holds one small type.
namespace MoreMountains.NiceVibrations
{
    public static class NiceVibrations
    {
    }
}
