/*
 * Implements page-view and event tracking by writing each call as a diagnostic trace line tagged
 * "Analytics", using a tracer resolved from the Mvx container.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;

namespace Common.Core.Services
{
	public class NoAnalytics : AbstractAnalytics
	{
		readonly IMvxTrace _trace;

		public NoAnalytics()
		{
			// The tracer is resolved once here, so IMvxTrace must be registered before this class
			// is built.
			_trace = Mvx.Resolve<IMvxTrace>();
		}

		public override void TrackPageView(MvxViewModel viewModel)
		{
			_trace.Trace(MvxTraceLevel.Diagnostic, "Analytics", string.Format("TrackPageView: {0}", GetViewName(viewModel)));
		}

		public override void TrackEvent(string category, string action, string label, long value = 0)
		{
			_trace.Trace(MvxTraceLevel.Diagnostic, "Analytics", string.Format("TrackEvent: {0} - {1} - {2} - {3}", category, action, label, value));
		}
	}
}
