/*
 * Analytics contract for view model page views, categorized events with optional value, and
 * product transactions.
 */
using Common.Core.Models;
using Cirrious.MvvmCross.ViewModels;

namespace Common.Core.Services
{
    public interface IAnalytics
    {
        void TrackPageView(MvxViewModel viewModel);
        void TrackEvent(string category, string action, string label, long value = 0L);
        void TrackTransaction(InAppProduct product, string transactionId);
    }
}
