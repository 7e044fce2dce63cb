/*
 * Listens on the main thread for composition-setting messages and answers each one with a two-item
 * Delete/Edit menu over the current top activity. The sender of the message is kept in a field
 * from the time the message arrives until a menu item is clicked, so the click handler can run
 * that view model's delete or edit command. Dismissing the dialog clears the field. A message
 * whose sender is not a composition view model, or one that arrives with no top activity, shows
 * nothing.
 */
using System;
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.Droid.Platform;
using Common.Core.Messenger;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.ViewModels.Items;
using Android.Content.PM;
using Android.Database;
using Android.Provider;

namespace Soltanix.Mobile.Droid
{
    public class CompositionMessengerClient
    {
        IMvxMessenger _messenger;
        /// <summary>
        /// Keeping the token in a field keeps the subscription alive, since the MvvmCross messenger
        /// holds subscriptions only as long as their token is referenced.
        /// </summary>
        MvxSubscriptionToken _token;

        /// <summary>
        /// Replaced on every message, and set to null when the sender is not a
        /// CompositionViewModel.
        /// </summary>
        CompositionViewModel _composition;

        public CompositionMessengerClient()
        {
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _token = _messenger.SubscribeOnMainThread<CompositionSettingMessage>(message =>
                {
                    _composition = message.Sender as CompositionViewModel;

                    if (_composition == null)
                        return;

                    var topActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

                    if (topActivity == null)
                        return;

                    try
                    {
                        var activity = topActivity.Activity;

                        // The order of the items sets the indexes that ItemClicked switches on: 0
                        // is Delete and 1 is Edit.
                        var dialog = new Android.App.AlertDialog.Builder(activity, 5).SetItems(new String[] { Core.Resources.CoreResources.Delete, Core.Resources.CoreResources.Edit }, new EventHandler<DialogClickEventArgs>(ItemClicked)).Create();

                        dialog.DismissEvent += DialogDismissed;

                        dialog.Show();
                    }
                    catch
                    {

                    }
                });
        }

        /// <summary>
        /// Runs however the dialog closes and drops the reference to the composition.
        /// </summary>
        void DialogDismissed(object sender, EventArgs e)
        {
            if (_composition != null)
            {
                _composition = null;
            }
        }

        private void ItemClicked(object sender, DialogClickEventArgs args)
        {
            int index = args.Which;
            // Which holds a list position for item taps, while dialog buttons report negative
            // identifiers, so only non-negative values are handled.
            if (0 <= index)
            {
                switch (index)
                {
                    case 0:
                        _composition.DeleteCommand.Execute(null);
                        break;

                    case 1:
                        _composition.EditCommand.Execute(null);
                        break;
                }
            }
        }
    }
}
