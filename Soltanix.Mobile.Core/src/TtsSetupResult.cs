/*
 * Defines the shapes of the text-to-speech exchange: TtsSetupResult is what TtsRepository.Get
 * deserializes, and TtsRequest is the body TtsRepository.Post sends. Voices and suggestion
 * categories both expose ITtsItem's Id and Name.
 */
using System.Collections.Generic;

namespace Soltanix.Mobile.Core
{
	public class TtsVoice : ITtsItem
	{
		public TtsVoice ()
		{
		}

		public string Text { get; set; }

		public int Value { get; set; }

		public string Language { get; set; }

		#region ITtsItem implementation

		/// <summary>
		/// Id and Name are views over Value and Text, so the JSON fields and the interface share
		/// one store; setting an equal value changes nothing.
		/// </summary>
		public int Id {
			get { return Value; }
			set { if (Value == value)
					return;
				Value = value;
			}
		}

		public string Name {
			get { return Text; }
			set { if (Text == value)
					return;
				Text = value;
			}
		}

		#endregion
	}

	public class TtsSuggestionCategory : ITtsItem
	{
		public TtsSuggestionCategory ()
		{
		}

		#region ITtsItem implementation

		public int Id { get; set; }

		public string Name { get; set; }

		#endregion

		public string Language { get; set; }

		public List<string> Suggestions { get; set; }
	}

	public class TtsSetupResult
	{
		public TtsSetupResult ()
		{
		}

		public List<TtsSuggestionCategory> AllCategories { get; set; }

		public string UserLanguage { get; set; }

		public List<TtsVoice> Voices { get; set; }
	}

	public class TtsRequest
	{
		public TtsRequest ()
		{
		}

		public int CompositionItemId { get; set; }

		public bool IsTemporary { get; set; }

		public int Pitch { get; set; }

		public int Rate { get; set; }

		public int SelectedVoice { get; set; }

		public int StartTime { get; set; }

		public string Text { get; set; }

		public int TrackLength { get; set; }
	}
}
