/*
 * Pairs a comment count with a list of comments in one persistent result.
 */
using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Models
{
	public class CommentResult : PersistentModel
	{
		public CommentResult()
		{

		}

		public int CommentCount { get; set; }

		public IList<Comment> Comments { get; set; }
	}
}
