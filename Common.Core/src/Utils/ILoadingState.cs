/*
 * Read-only flag telling whether loading is in progress.
 */
namespace Common.Core.Utils
{
    public interface ILoadingState
    {
        bool IsLoading { get; }
    }
}
