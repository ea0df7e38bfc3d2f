using System;
using CalreRo.Model;
using Xamarin.Forms;

namespace CalreRo.Common
{
	/// <summary>
	/// Builds the formatted text of the game cells.
	/// </summary>
	public static class GameCellBuilder
	{
		/// <summary>
		/// The game's name, with its jackpot on a second line when it has one.
		/// </summary>
		public static FormattedString BuildGameTitle (GameResult game)
		{
			var text = new FormattedString ();
			text.Spans.Add (new Span {
				Text = game.GameName,
				FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label))
			});

			if (game.JackpotAsInt > 0) {
				text.Spans.Add (new Span { Text = Environment.NewLine });
				text.Spans.Add (new Span {
					Text = string.Format ("Jackpot {0:C0}", game.JackpotAsInt),
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label))
				});
			}

			return text;
		}

		/// <summary>
		/// The numbers as Game scrubs them, in the fixed font.
		/// </summary>
		public static FormattedString BuildGameCell (string numbers)
		{
			var text = new FormattedString ();
			text.Spans.Add (new Span {
				Text = new Game { LastNumbers = numbers }.ScrubbedNumbers,
				FontFamily = Device.OnPlatform (Constants.FixedFontiOS, Constants.FixedFontAndroid, Constants.FixedFontWinPhone),
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label))
			});
			return text;
		}

		/// <summary>
		/// The title of the pick at the given 1-based order.
		/// </summary>
		public static FormattedString BuildPickTitle (int order)
		{
			var text = new FormattedString ();
			text.Spans.Add (new Span {
				Text = string.Format ("Pick #{0}", order),
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label))
			});
			return text;
		}
	}
}
