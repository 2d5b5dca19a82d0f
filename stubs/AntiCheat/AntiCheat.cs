// Stand-in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): src only imports the namespace, so it holds one small type.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class AntiCheat
    {
    }
}
