/*
 * Four toast message kinds, numbered zero through three, Success first.
 */
namespace Common.Core.Messenger
{
    public enum ToastMessageType
    {
        Success = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }
}
