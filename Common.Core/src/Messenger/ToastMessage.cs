/*
 * Messenger payload that carries a toast's type and text from its sender to subscribers; both
 * values are fixed at construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Common.Core.Messenger
{
    public class ToastMessage : MvxMessage
    {
        public ToastMessage(object sender, ToastMessageType toastMessageType, string message) : base(sender)
        {
            ToastMessageType = toastMessageType;
            Message = message;
        }

        public ToastMessageType ToastMessageType { get; private set; }

        public string Message { get; private set; }
    }
}
