/*
 * Flattens a sequence of string-keyed groups into one list, where each group's key is followed by
 * its items, and serves it to an MvvmCross list with fast-scroll section indexing. SetItemsSource
 * builds the flat list together with the position tables that the ISectionIndexer methods read.
 * Headers and items are told apart by type unless caller-supplied delegates choose the view type
 * and template. One constructor fixes a header template with two view types. The other takes a
 * view-type count and both delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Common.Core.Utils;
using Common.Core.ViewModels;

namespace Common.Droid.Views {
	/// <summary>
	/// Returns the layout template id to inflate for a given row object.
	/// </summary>
	public delegate int GetBindableViewIdDelegate(object dataContext);
	/// <summary>
	/// Returns the view type for a row; Android expects it to be in the range 0 to ViewTypeCount
	/// minus 1.
	/// </summary>
	public delegate int GetItemViewTypeDelegate(object item);

	public class GroupedListAdapter<T> : MvxAdapter, ISectionIndexer where T : BaseViewModel
    {
        #region Data

        /// <summary>
        /// Group keys cut to at most 10 characters, returned as the fast-scroll labels.
        /// </summary>
        private Java.Lang.Object[] _sectionHeaders;

        /// <summary>
        /// A list of where each section is
        /// </summary>
        
        private List<int> _sectionLookup;

        /// <summary>
        /// Used to get index of the section from the index of the item
        /// </summary>
        
        private List<int> _reverseSectionLookup;

	    /// <summary>
	    /// Stays -1 when the delegate constructor is used, since rows then get their templates from
	    /// GetBindableViewIdDelegate.
	    /// </summary>
	    protected readonly int _headerTemplateId = -1;
		/// <summary>
		/// Defaults to two view types: one for headers and one for items.
		/// </summary>
		protected readonly int _viewTypes = 2;
        #endregion


		public GroupedListAdapter(Context context, IMvxAndroidBindingContext bindingContext, int headerTemplateId)
            : base(context, bindingContext) {
			_headerTemplateId = headerTemplateId;
        }

		public GroupedListAdapter(Context context, IMvxAndroidBindingContext bindingContext, int viewTypes, GetBindableViewIdDelegate getBindableViewIdDelegate, GetItemViewTypeDelegate getItemViewTypeDelegate)
			: base(context, bindingContext) {
			_viewTypes = viewTypes;
			// Both delegates are stored in events; if several handlers are attached, invoking the
			// event returns the last handler's result.
			GetBindableViewIdDelegate = getBindableViewIdDelegate;
			GetItemViewTypeDelegate = getItemViewTypeDelegate;
		}

		public event GetBindableViewIdDelegate GetBindableViewIdDelegate;
		public event GetItemViewTypeDelegate GetItemViewTypeDelegate;

        protected override void SetItemsSource(IEnumerable list) {
            // A null source, or one that isn't a sequence of StringKeyGroup of T, clears all
            // lookups and the adapter's items.
            var groups = list as IEnumerable<StringKeyGroup<T>>;

			// Clear all of our data
			if (groups == null) {
				_sectionHeaders		= null;
				_sectionLookup		= null;
				_reverseSectionLookup = null;
				base.SetItemsSource(null);
				return;
			}

            // For groups A with a1 and a2, and B with b1: the flat list is [A,a1,a2,B,b1], the
            // section lookup is [0,3] and the reverse lookup is [0,0,0,1,1].
            var flatList		= new List<object>();
            _sectionLookup		= new List<int>();
            _reverseSectionLookup = new List<int>();
            var sections		= new List<string>();

            var sectionIndex = 0;

			foreach (var stringKeyGroup in groups) {
				// Records the flat position of this group's header row before it is added.
				_sectionLookup.Add(flatList.Count);

				string key = stringKeyGroup.Key;
				sections.Add(key);
				// Runs Count+1 times: one entry for the header and one for each item, so the
				// reverse lookup lines up with the flat list.
				for (int i = 0; i <= stringKeyGroup.Count; i++) {
					_reverseSectionLookup.Add(sectionIndex);
				}
				flatList.Add(key);

				flatList.AddRange(stringKeyGroup.Select(x => (object) x));
				sectionIndex++;
			}


            // Labels longer than 10 characters are cut, so "Electronics" becomes "Electronic".
            _sectionHeaders = CreateJavaStringArray(sections.Select(x => x.Length > 10 ? x.Substring(0, 10) : x).ToList());

            base.SetItemsSource(flatList);
        }


        public int GetPositionForSection(int section)
        {
            if (_sectionLookup == null)
                return 0;

            // The section must be between 0 and the group count minus 1, or the list indexer
            // throws.
            return _sectionLookup[section];
        }

        /// <summary>
        /// Gets the current section given an index
        /// </summary>
        public int GetSectionForPosition(int position) {
            if (_reverseSectionLookup == null)
                return 0;
            // Uses a flat-list position, header rows included, to look up the section it belongs
            // to.
            return _reverseSectionLookup[position];
        }

        public Java.Lang.Object[] GetSections() {
            return _sectionHeaders;
        }

        // Couldn't find a way to get a *converted* type... have to create new array
        private static Java.Lang.Object[] CreateJavaStringArray(List<string> inputList) {
            // A null list gives null instead of an empty array.
            if (inputList == null)
	            return null;

			var outputArray = new Java.Lang.Object[inputList.Count];
			for (int i = 0; i < inputList.Count; i++) {
				outputArray[i] = new Java.Lang.String(inputList[i]);
			}
            return outputArray;
        }




		/// <summary>
		/// When the delegate is set, it decides the type. Otherwise items of T get type 0 and
		/// header strings get type 1.
		/// </summary>
		public override int GetItemViewType(int position) {
			if (GetItemViewTypeDelegate != null)
				return GetItemViewTypeDelegate(GetRawItem(position));

			var item = GetRawItem(position);
			if (item is T)
				return 0;
			return 1;
		}

		public override int ViewTypeCount {
			get { return _viewTypes; }
		}

		protected override Android.Views.View GetBindableView(Android.Views.View convertView, object dataContext, int templateId) {
			if (GetBindableViewIdDelegate != null)
				return base.GetBindableView(convertView, dataContext, GetBindableViewIdDelegate(dataContext));

			// Items use the adapter's item template; anything else, meaning a header key, uses the
			// header template.
			if (dataContext is T)
				return base.GetBindableView(convertView, dataContext, templateId);
			return base.GetBindableView(convertView, dataContext, _headerTemplateId);

		}
    }
}
