/*
 * Kinds of ad space, numbered from zero for None.
 */
namespace Common.Core.Ads
{
    public enum AdSpaceType
    {
        None = 0,
        NativeDefault = 1,
        Html = 2,
    }
}
