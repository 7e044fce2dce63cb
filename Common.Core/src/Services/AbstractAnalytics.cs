/*
 * Base for analytics back ends that offers a view name helper; its tracking methods throw until a
 * subclass overrides them.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Models;

namespace Common.Core.Services
{
    public abstract class AbstractAnalytics : IAnalytics
    {
        private const string ViewModelSuffix = "viewmodel";

        /// <summary>
        /// Strips a trailing "ViewModel" regardless of case: "SettingsViewModel" becomes
        /// "Settings", while a name without the suffix is returned unchanged.
        /// </summary>
        protected string GetViewName(MvxViewModel viewModel)
        {
            var viewName = viewModel.GetType().Name;
            if (viewName.ToLower().EndsWith(ViewModelSuffix))
                viewName = viewName.Substring(0, viewName.Length - ViewModelSuffix.Length);

            return viewName;
        }
        
        public virtual void TrackPageView(MvxViewModel viewModel)
        {
            throw new NotImplementedException();
        }

        public virtual void TrackEvent(string category, string action, string label, long value = 0)
        {
            throw new NotImplementedException();
        }

        public virtual void TrackTransaction(InAppProduct product, string transactionId)
        {
            throw new NotImplementedException();
        }
    }
}
