/*
 * Messenger message that carries only its sender and has no payload of its own.
 */
using System;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core
{
	public class PushTrustActionMessage : MvxMessage
	{
		public PushTrustActionMessage (Object sender) : base(sender)
		{
		}
	}
}
