/*
 * Three-valued state kept in ICoreSettings.RatingState: open, done or denied.
 */
namespace Common.Core.Enumerations
{
    public enum RatingState
    {
        Open = 0,
        Done = 1,
        Denied = 2,
    }
}
