using Android.App;
using Android.Content.PM;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Droid.Views
{
	/// <summary>
	/// The media library: sources, media types, search and items to add to the composition; a tap on
	/// a folder (a Facebook album) opens it.
	/// </summary>
	[Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Landscape)]
	public class MediathekView : SoltanixBaseView<MediathekViewModel>
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			var items = FindViewById<MvxListView>(Resource.Id.mediathek_items);
			items.ItemClick = new MvxCommand<IMediathekItem>(item =>
			{
				if (item.IsFolder)
					ViewModel.ActiveSource.OpenFolder(item);
			});
		}
	}
}
