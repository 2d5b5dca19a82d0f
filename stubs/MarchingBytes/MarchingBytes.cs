// Stand-in for MarchingBytes: src only imports the namespace, so it holds one small type.
namespace MarchingBytes
{
    public static class MarchingBytesLibrary
    {
    }
}
