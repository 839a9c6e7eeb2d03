/*
 * Which input a touch event comes from, so listeners can tell apart several touch areas.
 */
namespace Midelio
{
    public enum IXTERELInputKey
    {
        DEFAULT
    }
}
