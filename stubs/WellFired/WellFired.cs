// Stand-in for WellFired's tools (namespace WellFired): src imports the namespace but calls none of
// its members, so the namespace is all there is.
namespace WellFired
{
    internal static class WellFiredNamespace
    {
    }
}
