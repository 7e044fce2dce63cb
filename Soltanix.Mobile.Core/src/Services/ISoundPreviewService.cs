/*
 * Declares playing and stopping preview items, with two events for playback start and stop.
 */
using System;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.Services
{
    public interface ISoundPreviewService
    {
        void Play(IPreviewItem item);
        void Stop();
        event EventHandler OnWillStartPlayback;
        event EventHandler OnDidStopPlayback;
    }
}
