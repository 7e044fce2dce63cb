/*
 * Reads and posts comments for a composition through the request helpers inherited from
 * AbstractRepository, turning JSON replies into a CommentResult. Get builds that result itself
 * from a bare list of comments, while Post expects the server to return a complete CommentResult.
 * A successful post also publishes a PushTrustActionMessage on the MvvmCross messenger.
 */
using System;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Newtonsoft.Json;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;

namespace Soltanix.Mobile.Core.Data
{
	public class CommentRepository : AbstractRepository, ICommentRepository
	{
		public CommentRepository (ISettings settings) : base (settings)
		{
		}

		public async Task<CommentResult> Get (int id)
		{
			var response = await GetRequest ("Comment/{0}", id);
			if (response.IsSuccessStatusCode) {
				var json = await response.Content.ReadAsStringAsync ();
				var comments = JsonConvert.DeserializeObject<System.Collections.Generic.List<Comment>> (json);
				// The count is taken from the list just received, so it always equals the number
				// of comments in this reply.
				var commentResult = new CommentResult () {
					Comments = comments, 
					CommentCount = comments.Count
				};
				return commentResult;
			} else {
				// Every non-success status, not only 401 or 403, is thrown as
				// UnauthorizedAccessException; the message carries the reason phrase and the
				// requested id.
				throw new UnauthorizedAccessException (string.Format ("CommentRepository.Get({1}): {0}", response.ReasonPhrase, id));
			}
		}

		public async Task<CommentResult> Post (int compositionId, string text)
		{
			var request = new {
				Text = text,
				CompositionId = compositionId
			};

			string jsonRequest = JsonConvert.SerializeObject (request);

			var response = await SendRequest ("Comment", System.Net.Http.HttpMethod.Post, jsonRequest);
			if (response.IsSuccessStatusCode) {

				var json = await response.Content.ReadAsStringAsync ();

				var messenger = Mvx.Resolve<IMvxMessenger> ();
				// Published as soon as the server accepts the comment and before the body is
				// parsed, so subscribers are notified even if deserialization then fails.
				messenger.Publish (new PushTrustActionMessage (this));
				
				var comments = JsonConvert.DeserializeObject<CommentResult> (json);
				return comments;
			} else {
				throw new UnauthorizedAccessException (string.Format ("CommentRepository.Post({1},'{2}'): {0}", response.ReasonPhrase, compositionId, text));
			}
		}
	}
}
