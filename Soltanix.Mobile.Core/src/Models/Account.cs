/*
 * Extends User with account data: email, salutation, subscription state and end date, language,
 * and linked OAuth memberships.
 */
using Soltanix.Mobile.Core.Models;
namespace Soltanix.Mobile.Core.Models
{
	using System;
	using System.Collections.Generic;
	using Models;
	using Enumerations;

	/// <summary>
	/// Represents a Mediathek-User with online account.
	/// </summary>
	public class Account : User
	{
		public Account()
		{

		}

		public string Email { get; set; }

		public string Salution { get; set; }

		public bool HasActiveSubscription { get; set; }

		/// <summary>
		/// A non-nullable DateTime, so it holds DateTime.MinValue when never set.
		/// </summary>
		public DateTime SubscriptionActiveUntil { get; set; }

		public string Language { get; set; }

		public ICollection<OAuthMembership> OAuthMemberships { get; set; }
	}
}
