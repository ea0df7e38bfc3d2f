using System.Text.RegularExpressions;

namespace CalreRo.Common
{
	/// <summary>
	/// The shapes of a game's numbers in the results feed.
	/// </summary>
	public static class RegexUtils
	{
		/// <summary>
		/// Single-digit games, e.g. "1-2-3".
		/// </summary>
		public static readonly Regex SimpleLotto = new Regex (@"^\d(-\d)+$");

		/// <summary>
		/// Two-digit lotto numbers, e.g. "01-02-05-41-44".
		/// </summary>
		public static readonly Regex PlainLotto = new Regex (@"^\d{2}(-\d{2})+$");

		/// <summary>
		/// Lotto numbers followed by extra balls, e.g. "01-02-05-41-44, Mega Ball: 25".
		/// </summary>
		public static readonly Regex EnhancedLotto = new Regex (@"^\d{2}(-\d{2})+(, [^:,]+: \d{1,2})+$");

		/// <summary>
		/// Letter and number pairs, e.g. "B05-I17-N33".
		/// </summary>
		public static readonly Regex BingoMatcher = new Regex (@"^[A-Z]\d{2}(-[A-Z]\d{2})+$", RegexOptions.IgnoreCase);
	}
}
