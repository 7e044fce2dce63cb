using Cirrious.MvvmCross.Plugins.Messenger;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.Events
{
    /// <summary>
    /// Published when a composition was liked or unliked; Action names what happened ("like" or "unlike").
    /// </summary>
    public class LikeMessage : MvxMessage
    {
        public LikeMessage(object sender, string action, CompositionViewModel composition)
            : base(sender)
        {
            Action = action;
            Composition = composition;
        }

        public string Action { get; private set; }

        public CompositionViewModel Composition { get; private set; }
    }
}
