// Stand-in for DoozyUI: src only imports the namespace, so it holds one small type.
namespace DoozyUI
{
    public static class DoozyUILibrary
    {
    }
}
