// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): sign-in is not rebuilt; Init does
// nothing and nobody is ever logged in.

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init()
        {
        }
    }
}
