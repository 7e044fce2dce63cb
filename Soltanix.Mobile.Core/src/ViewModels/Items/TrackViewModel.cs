/*
 * Wraps one composition track for editing. The constructors mirror the model's elements into an
 * observable collection of element view models, which the UI works on, and GetApiModel writes that
 * collection back into the model. LongestContinuousFreeDuration asks the composer service for the
 * clip length and finds the widest stretch that no element covers. ClearCommand passes this track
 * to the composer service to clear.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Data;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class TrackViewModel : BaseModelViewModel<TrackModel>
    {
        #region Dependencies

        private readonly IComposerService _composerService;

        #endregion

        public TrackViewModel(TrackModel item, IComposerService composerService)
            : base(item)
        {
            _composerService = composerService;

            // The collection is a separate copy built once, so later changes to Item.Elements do
            // not show up here.
            Elements = new ObservableCollection<CompositionElementViewModel>();
            foreach (var element in Item.Elements)
            {
                Elements.Add(new CompositionElementViewModel(element));
            }
        }

        /// <summary>
        /// Starts a track with a fresh model and no elements.
        /// </summary>
        public TrackViewModel(IComposerService composerService)
            : base(new TrackModel())
        {
            _composerService = composerService;
            Elements = new ObservableCollection<CompositionElementViewModel>();
        }

        #region Serialization

        /// <summary>
        /// The collection is the source of truth: the model's list is rebuilt from it in collection
        /// order, and the same Item instance is returned on every call.
        /// </summary>
        internal TrackModel GetApiModel()
        {
            // update elements
            Item.Elements.Clear();
            foreach (CompositionElementViewModel el in Elements)
            {
                Item.Elements.Add(el.GetApiModel());
            }
            return Item;
        }

        #endregion

        #region Custom Properties

        public int Layer
        {
            get { return Item.Layer; }
        }

        public ObservableCollection<CompositionElementViewModel> Elements { get; private set; }

        /// <summary>
        /// Example: with a clip of 10 and elements at start 1 with duration 2 and start 5 with
        /// duration 1, the gaps are 1, then 2 (from 3 to 5), then a tail of 4 (from 6 to 10), so
        /// the result is 4.
        /// </summary>
        public double LongestContinuousFreeDuration
        {
            get
            {
                var clipDuration = _composerService.MaxClipDuration();

                // With an empty track, the whole clip counts as free.
                if (Elements == null || Elements.Count == 0)
                    return clipDuration;

                // Sorting by start time lets the gaps be measured left to right, whatever order
                // the collection has.
                var sortedElements = from e in Elements
                                     orderby e.StartTime
                                     select e;

                double maxTrackHole = 0.0;
                double prevElementEnd = 0.0;
                foreach (CompositionElementViewModel element in sortedElements)
                {
                    maxTrackHole = Math.Max(maxTrackHole, element.StartTime - prevElementEnd);
                    // The latest end so far, so an element nested in a longer earlier one leaves
                    // no gap.
                    prevElementEnd = Math.Max(prevElementEnd, element.StartTime + element.Duration);
                }
                // The tail gap from the last end to the clip length is also counted. If the
                // elements run past the clip, it is negative and cannot win.
                maxTrackHole = Math.Max(maxTrackHole, clipDuration - prevElementEnd);

                return maxTrackHole;
            }
        }


        #endregion

        #region Commands

        public ICommand ClearCommand
        {
            // A new command is built on each get.
            get { return new MvxCommand(() =>  _composerService.ClearTrack(this)); }
        }


        #endregion
    }
}
