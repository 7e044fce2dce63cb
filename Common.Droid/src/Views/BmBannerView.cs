/*
 * An MvvmCross image view that shows an ad banner for a zone id taken from XML or set through
 * ZoneId. SetZoneId fetches the banner from BmAdService and stores it in _banner. It then sets the
 * image URL, size and visibility, or hides the view. OnMeasure and OnTouchEvent both read _banner
 * to set the view's size and to open the click URL.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.ExtensionMethods;
using Cirrious.MvvmCross.Views;
using Common.Core.Ads;

namespace Common.Droid.Views {
	[Register ("common.droid.views.bmBannerView")]
	public class BmBannerView : MvxImageView {
		/// <summary>
		/// Without attributes the zone stays 0 and no banner is requested.
		/// </summary>
		public BmBannerView(Context context) 
			: base(context) {
		}

		public BmBannerView(Context context, IAttributeSet attrs) 
			: base(context, attrs) {
			var styledAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.BmBannerView);
			// A missing zoneId attribute gives 0, which hides the view.
			var zoneId = styledAttributes.GetInteger(Resource.Styleable.BmBannerView_zoneId, 0);
			// Storing the field first keeps the ZoneId setter's change check in step with the
			// loaded zone.
			_zoneId = zoneId;
			SetZoneId(zoneId);
			styledAttributes.Recycle();
		}

		private int _zoneId;
		private BmBanner _banner;

		public int ZoneId
		{
			get { return _zoneId; }
			set 
			{
				// Setting the same zone again does not trigger a new fetch.
				if (_zoneId != value) {
					_zoneId = value;
					SetZoneId(value);
				}
			}
		}

		/// <summary>
		/// This method is async void, so callers don't wait for it; the banner appears whenever the
		/// fetch completes.
		/// </summary>
		protected async void SetZoneId(int zoneId) {
			if (zoneId == 0) {
				HideBanner();
				return;
			}

			try {
				// Any fetch exception is swallowed, so an unavailable zone falls through to the
				// null/empty check below.
				_banner = await BmAdService.GetZoneInfo(zoneId);
			} catch {
				// zone is not available
			}

			// The local copy means every line below uses the same banner object.
			var cachedBanner = _banner;
			if (cachedBanner != null && !string.IsNullOrWhiteSpace(cachedBanner.Content)) {
				ImageUrl = cachedBanner.Content;
				Visibility = ViewStates.Visible;
				// The layout size is taken from the banner's own pixel dimensions before the
				// layout is requested again.
				LayoutParameters.Height = cachedBanner.Height;
				LayoutParameters.Width = cachedBanner.Width;
				RequestLayout();
				BmAdService.TrackView (cachedBanner);
			} else {
				HideBanner();
			}
		}

		protected void HideBanner() {
			Visibility = ViewStates.Gone;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			// Once a banner is loaded, its width and height are used as the view's size, ignoring
			// the parent's measure specs.
			if (_banner != null) {
				SetMeasuredDimension(_banner.Width, _banner.Height);
			} else {
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			}
		}

		public override bool OnTouchEvent(MotionEvent e) {
			var cachedBanner = _banner;
			
			// Opens the banner's ClickUrl in an ActionView activity; the event still goes on to
			// the base handler afterwards.
			if (cachedBanner != null && !string.IsNullOrEmpty(cachedBanner.ClickUrl)) {
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(cachedBanner.ClickUrl));
				Context.StartActivity(intent);
			}

			return base.OnTouchEvent(e);
		}
	}
}
