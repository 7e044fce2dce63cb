/*
 * Row view for a composition whose description shows hashtags as tappable links in the theme
 * colour. The constructor binds DescriptionText and DescriptionHashtags to the view model's
 * Description and DescriptionHashtags. Each setter rebuilds the label only when its value changes.
 * Tapping a hashtag runs the row's GoToTagSearchCommand with that hashtag's string.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text;

using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.ViewModels;


using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Droid.Controls
{
    public class CustomListViewItem : MvxListItemView
    {
        private TextView _descriptionTextView;
        private string _descriptionText;
        /// <summary>
        /// Each tuple is a start offset, a length and the search term, all relative to the
        /// description text.
        /// </summary>
        private IList<Tuple<int, int, string>> _descriptionHashtags;

        public CustomListViewItem(Context context, IMvxLayoutInflater layoutInflater, object dataContext, int templateId)
            : base(context, layoutInflater, dataContext, templateId)
        {
            // Looked up once in the inflated template, so the template needs a TextView with the
            // id description.
            _descriptionTextView = this.FindViewById<TextView>(Soltanix.Mobile.Droid.Resource.Id.description);

            var set = this.CreateBindingSet<CustomListViewItem, CompositionViewModel>();
            set.Bind(this).For(t => t.DescriptionText).To(vm => vm.Description);
            set.Bind(this).For(t => t.DescriptionHashtags).To(vm => vm.DescriptionHashtags);
            set.Apply();
        }

        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }

            set
            {
                // A plain string comparison, so setting the same text again does not rebuild the
                // label.
                if (value != _descriptionText)
                {
                    _descriptionText = value;
                    UpdateDescriptionLabel();
                }
            }
        }

        public IList<Tuple<int, int, string>> DescriptionHashtags
        {
            get
            {
                return _descriptionHashtags;
            }

            set
            {
                // For the list this is a reference comparison, so a change is seen only when a
                // different list instance is assigned.
                if (value != _descriptionHashtags)
                {
                    _descriptionHashtags = value;
                    UpdateDescriptionLabel();
                }
            }
        }

        private void UpdateDescriptionLabel()
        {
            // Null, empty or whitespace-only text clears the label, whatever hashtags are set.
            if (string.IsNullOrWhiteSpace(DescriptionText))
            {
                _descriptionTextView.Text = null;
            }
            else if (DescriptionHashtags != null && 0 < DescriptionHashtags.Count)
            {
                var spannable = new SpannableString(DescriptionText);
                foreach (var hashtag in DescriptionHashtags)
                {
                    // Item1 is the start offset and Item2 the length; for example (5, 4) covers
                    // characters 5 to 8. A reused row gets its new text before its new hashtags, so
                    // ranges past the text end are skipped; the hashtags setter redraws next.
                    int start = hashtag.Item1;
                    int end = start + hashtag.Item2;
                    string link = hashtag.Item3;
                    if (end > DescriptionText.Length) continue;

                    // Each span keeps the command of the row's current data context, so a tap runs
                    // the command of the composition the row showed when the label was last built.
                    spannable.SetSpan(new SearchableSpan((this.DataContext as CompositionViewModel).GoToTagSearchCommand, link), start, end, SpanTypes.ExclusiveExclusive);
                    spannable.SetSpan(new ForegroundColorSpan(Resources.GetColor(Resource.Color.app_theme_color)), start, end, SpanTypes.ExclusiveExclusive);
                }

                _descriptionTextView.TextFormatted = spannable;
                // LinkMovementMethod routes taps on the label to its clickable spans; without it
                // SearchableSpan.OnClick would never be called.
                _descriptionTextView.MovementMethod = new LinkMovementMethod();
            }
            else
            {
                // With no hashtags the text is shown as it is, with no spans.
                _descriptionTextView.Text = DescriptionText;
            }
        }
    }
}
