using System.Collections.Generic;
using System.Text.RegularExpressions;
using CalreRo.Common;
using Xamarin.Forms;

namespace CalreRo.Model
{
	/// <summary>
	/// A game of the chosen region as the pages show it, or one pick for that game.
	/// </summary>
	public class GameResult : Game
	{
		public GameResult (Game game, GameLocale locale, int position)
			: this (game, locale.StateName, locale.Country, Constants.GameColors [position % Constants.GameColors.Length])
		{
		}

		/// <summary>
		/// One pick for the source game: its LastNumbers show the picked numbers in the shape of the
		/// game's numbers, e.g. the combo "05|12|07" for "01-02, Mega Ball: 03" shows as "05-12,
		/// Mega Ball: 07".
		/// </summary>
		public GameResult (GameResult source, string option, string optionValue, string numberCombo)
			: this (source, source.StateName, source.GameCountry, source.GameColor)
		{
			NumberCombo = numberCombo;
			var picks = numberCombo.Split ('|');
			var next = 0;
			LastNumbers = Regex.Replace (source.LastNumbers, @"\d+", m => picks [next++]);

			if (!string.IsNullOrEmpty (option))
				WithOption (option, optionValue);
		}

		private GameResult (Game game, string stateName, string gameCountry, Color gameColor)
		{
			GameId = game.GameId;
			GameName = game.GameName;
			LastDrawDate = game.LastDrawDate;
			LastNumbers = game.LastNumbers;
			NextDrawDate = game.NextDrawDate;
			Jackpot = game.Jackpot;
			StateName = stateName;
			GameCountry = gameCountry;
			GameColor = gameColor;
			Options = new Dictionary<string, string> ();
		}

		public string StateName { get; set; }

		public string GameCountry { get; set; }

		/// <summary>
		/// The game as the backend knows it, sent as game_name.
		/// </summary>
		public string GameType {
			get { return GameName; }
		}

		public Color GameColor { get; set; }

		/// <summary>
		/// The jackpot's digits as a number; 0 when there is no jackpot.
		/// </summary>
		public int JackpotAsInt {
			get {
				int value;
				int.TryParse (Regex.Replace (Jackpot ?? string.Empty, "[^0-9]", string.Empty), out value);
				return value;
			}
		}

		public Dictionary<string, string> Options { get; private set; }

		public string NumberCombo { get; set; }

		public bool SavedToHistory { get; set; }

		public GameResult WithOption (string option, string optionValue)
		{
			Options [option] = optionValue;
			return this;
		}
	}
}
