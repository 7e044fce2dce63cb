/*
 * Messenger message that carries a sound item id along with the sender that publishes it.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core
{
    public class RefreshSelectedSoundItem : MvxMessage
    {
        public int SoundItemId;

        public RefreshSelectedSoundItem(object sender, int soundItemId) : base(sender)
        {
            SoundItemId = soundItemId;
        }
    }
}
