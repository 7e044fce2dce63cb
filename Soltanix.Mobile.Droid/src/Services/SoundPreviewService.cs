/*
 * Plays a preview item's media URL with a new MediaPlayer for each call and keeps the item's
 * buffering and playing flags in step with the player. Starting a preview stops the current one
 * first, so only one item is active at a time.
 */
using System;
using Android.Media;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Droid.Services
{
    /// <summary>
    /// Plays one preview at a time: the item is buffering until the player is prepared, playing
    /// until it completes or is stopped.
    /// </summary>
    public class SoundPreviewService : ISoundPreviewService
    {
        private MediaPlayer _player;
        private IPreviewItem _item;

        public event EventHandler OnWillStartPlayback;
        public event EventHandler OnDidStopPlayback;

        public void Play(IPreviewItem item)
        {
            Stop();

            _item = item;
            _item.IsBuffering = true;
            _player = new MediaPlayer();
            // The handler uses the captured item rather than _item, so it sets the flags of the
            // item that this call started.
            _player.Prepared += (s, e) =>
            {
                if (OnWillStartPlayback != null)
                    OnWillStartPlayback(this, EventArgs.Empty);
                item.IsBuffering = false;
                item.IsPlaying = true;
                ((MediaPlayer)s).Start();
            };
            _player.Completion += (s, e) => Stop();
            _player.SetDataSource(item.MediaUrl);
            _player.PrepareAsync();
        }

        public void Stop()
        {
            // Without a player Stop does nothing. Otherwise it releases the player, clears both
            // flags and raises OnDidStopPlayback, whether it is called directly, by Play or on
            // completion.
            if (_player == null)
                return;

            _player.Release();
            _player = null;
            _item.IsBuffering = false;
            _item.IsPlaying = false;
            if (OnDidStopPlayback != null)
                OnDidStopPlayback(this, EventArgs.Empty);
        }
    }
}
