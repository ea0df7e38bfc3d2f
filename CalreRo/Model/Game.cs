/*
 * Holds one game's latest draw data as strings and derives a display form of the drawn numbers
 * from LastNumbers each time ScrubbedNumbers or ToString is read.
 */
using System.Text.RegularExpressions;
using CalreRo.Common;

namespace CalreRo.Model
{
	public class Game
	{
		public Game ()
		{
		}

		public string GameId { get; set; }
		public string GameName { get; set; }

		public string LastDrawDate { get; set; }

		public string LastNumbers { get; set; }

		public string NextDrawDate { get; set; }
		public string Jackpot { get; set; }


		public string ScrubbedNumbers {
			get {
				return ParseNumbers ();
			}
		}

		public override string ToString ()
		{
			return string.Format ("[Game: GameId={0}, GameName={1}, LastDrawDate={2}, LastNumbers={3}, NextDrawDate={4}, Jackpot={5}, ParsedNumbers={6}]", GameId, GameName, LastDrawDate, LastNumbers, NextDrawDate, Jackpot, ScrubbedNumbers);
		}


		/// <summary>
		/// Hyphens become spaces in every case; zero-padding is removed only when LastNumbers
		/// matches one of the RegexUtils patterns, and LastNumbers must be non-null because
		/// Regex.IsMatch rejects null.
		/// </summary>
		string ParseNumbers ()
		{
			if (RegexUtils.SimpleLotto.IsMatch (LastNumbers) || RegexUtils.PlainLotto.IsMatch (LastNumbers) || RegexUtils.EnhancedLotto.IsMatch (LastNumbers)) {
				var result = LastNumbers.Replace ('-', ' ');
				// Drops a zero in front of any digit, so "03-15-07" becomes "3 15 7".
				var re = new Regex ("0(\\d)");
				return re.Replace (result, "$1");
			}

			if (RegexUtils.BingoMatcher.IsMatch (LastNumbers)) {
				var result = LastNumbers.Replace ('-', ' ');
				// Drops only a zero that follows a letter, so "B05-I17" becomes "B5 I17" while a
				// bare "05" keeps its padding.
				var re = new Regex ("(\\ ?)([A-Z])0(\\d)", RegexOptions.IgnoreCase);
				return re.Replace (result, "$1$2$3");
			}

			return LastNumbers.Replace ('-', ' ');
		}
	}
}
