/*
 * An MvvmCross trace sink whose three Trace overloads all have empty bodies, so any trace sent
 * here is discarded.
 */
using Android.Util;
using Cirrious.CrossCore.Platform;
using System;

namespace Common.Droid.Utils
{
	public class DebugTrace : IMvxTrace
	{
		public void Trace(MvxTraceLevel level, string tag, Func<string> message)
		{
		}

		public void Trace(MvxTraceLevel level, string tag, string message)
		{
		}

		public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
		{
		}
	}
}
