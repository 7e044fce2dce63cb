// Stand-in for the MvvmCross 3 plugins Messenger, File, Share, PictureChooser and for Chance's UserInteraction plugin (the portable halves).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Messenger
{
	public abstract class MvxMessage
	{
		protected MvxMessage(object sender)
		{
			if (sender == null)
				throw new ArgumentNullException("sender");
			Sender = sender;
		}

		public object Sender { get; private set; }
	}

	public enum MvxReference
	{
		Weak,
		Strong
	}

	/// <summary>Keeps its subscription alive while it is held (for weak subscriptions); Dispose ends it.</summary>
	public sealed class MvxSubscriptionToken : IDisposable
	{
		private readonly Action<MvxSubscriptionToken> _unsubscribe;

		internal MvxSubscriptionToken(Type messageType, Action<object> action, Action<MvxSubscriptionToken> unsubscribe)
		{
			MessageType = messageType;
			Action = action;
			_unsubscribe = unsubscribe;
		}

		internal Type MessageType { get; private set; }
		internal Action<object> Action { get; private set; }

		public void Dispose()
		{
			_unsubscribe(this);
		}
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> action, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
		MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> action, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
		void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
		void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
	}

	public class MvxMessengerHub : IMvxMessenger
	{
		private class Subscription
		{
			public WeakReference<MvxSubscriptionToken> Weak;
			public MvxSubscriptionToken Strong;

			public MvxSubscriptionToken Token
			{
				get
				{
					MvxSubscriptionToken token;
					return Strong ?? (Weak.TryGetTarget(out token) ? token : null);
				}
			}
		}

		private readonly List<Subscription> _subscriptions = new List<Subscription>();

		/// <summary>
		/// The tag argument is ignored in this stub, so nothing records it; MvvmCross keeps the tag
		/// with the subscription so subscriptions can be counted by tag.
		/// </summary>
		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> action, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
		{
			return Add(typeof(TMessage), m => action((TMessage)m), reference);
		}

		public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> action, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
		{
			Action<TMessage> onMainThread = message =>
			{
				IMvxMainThreadDispatcher dispatcher;
				if (Mvx.TryResolve(out dispatcher))
					dispatcher.RequestMainThreadAction(() => action(message));
				else
					action(message);
			};
			return Add(typeof(TMessage), m => onMainThread((TMessage)m), reference);
		}

		private MvxSubscriptionToken Add(Type messageType, Action<object> action, MvxReference reference)
		{
			var token = new MvxSubscriptionToken(messageType, action, Remove);
			lock (_subscriptions)
				_subscriptions.Add(reference == MvxReference.Strong
					? new Subscription { Strong = token }
					: new Subscription { Weak = new WeakReference<MvxSubscriptionToken>(token) });
			return token;
		}

		private void Remove(MvxSubscriptionToken token)
		{
			lock (_subscriptions)
				_subscriptions.RemoveAll(s => s.Token == null || s.Token == token);
		}

		public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
		{
			if (token != null)
				Remove(token);
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			List<MvxSubscriptionToken> tokens;
			lock (_subscriptions)
			{
				_subscriptions.RemoveAll(s => s.Token == null);
				// A subscription here receives every message whose runtime type is its message
				// type or derives from it, whereas MvvmCross delivers only to subscriptions made
				// for the message's exact runtime type.
				tokens = _subscriptions.Select(s => s.Token).Where(t => t != null && t.MessageType.IsAssignableFrom(message.GetType())).ToList();
			}
			foreach (var token in tokens)
				token.Action(message);
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		public void EnsureLoaded()
		{
			if (!Mvx.CanResolve<IMvxMessenger>())
				Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.File
{
	public interface IMvxFileStore
	{
		/// <summary>
		/// The stub declares only reading and deleting, while the MvvmCross file store interface
		/// also has members to check, write, list and move files.
		/// </summary>
		bool TryReadBinaryFile(string path, out byte[] contents);
		void DeleteFile(string path);
	}

	/// <summary>Files on disk; a relative path is taken from the store's base folder.</summary>
	public class MvxFileStore : IMvxFileStore
	{
		private readonly string _basePath;

		public MvxFileStore(string basePath)
		{
			_basePath = basePath;
		}

		protected string FullPath(string path)
		{
			return Path.IsPathRooted(path) ? path : Path.Combine(_basePath, path);
		}

		public bool TryReadBinaryFile(string path, out byte[] contents)
		{
			contents = Exists(path) ? System.IO.File.ReadAllBytes(FullPath(path)) : null;
			return contents != null;
		}

		public bool Exists(string path)
		{
			return System.IO.File.Exists(FullPath(path));
		}

		public void DeleteFile(string path)
		{
			System.IO.File.Delete(FullPath(path));
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Share
{
	public interface IMvxShareTask
	{
		void ShareLink(string title, string message, string link);
	}
}

namespace Cirrious.MvvmCross.Plugins.PictureChooser
{
	public interface IMvxPictureChooserTask { }
}

namespace Chance.MvvmCross.Plugins.UserInteraction
{
	public interface IUserInteraction
	{
		void Alert(string message, Action done = null, string title = "", string okButton = "OK");
		Task AlertAsync(string message, string title = "", string okButton = "OK");
		Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");
	}
}
