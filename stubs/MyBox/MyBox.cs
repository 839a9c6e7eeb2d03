// Stand-in for the MyBox toolkit (namespace MyBox): src imports the namespace but calls none of its
// attributes or helpers, so the namespace is all there is.
namespace MyBox
{
    internal static class MyBoxNamespace
    {
    }
}
