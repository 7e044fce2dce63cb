/*
 * Messenger message that carries a callback for showing the rate dialog; a subscriber awaits
 * ShowRateDialog, which runs the delegate passed in. The delegate is stored as given, so if it is
 * null, calling ShowRateDialog throws.
 */
using System;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core
{
    public class RateMyAppMessage
        : MvxMessage
    {
        private Func<Task> _showRateDialog;

        public RateMyAppMessage(object sender, Func<Task> showRateDialog)
            : base(sender)
        {
            _showRateDialog = showRateDialog;
        }

        public async Task ShowRateDialog()
        {
            await _showRateDialog();
        }
    }
}
