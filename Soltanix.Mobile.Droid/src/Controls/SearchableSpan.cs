/*
 * Clickable text span that, when tapped, runs a command with a fixed search term and draws its
 * text without the usual link underline.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using System.Windows.Input;

namespace Soltanix.Mobile.Droid.Controls
{
    [Register("soltanix.mobile.droid.controls.searchableSpan")]
    public class SearchableSpan : ClickableSpan
    {
        ICommand _command;
        string _searchTerm;

        public SearchableSpan(ICommand command, string searchTerm)
            : base()
        {
            this._command = command;
            this._searchTerm = searchTerm;
        }

        public override void OnClick(View widget)
        {
            _command.Execute(_searchTerm);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // The base call applies the standard link colour and underline; clearing UnderlineText
            // afterwards removes only the underline.
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
        }
    }
}
