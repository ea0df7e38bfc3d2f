namespace CalreRo.AppRater
{
	// Used when prompting the user to rate the app or send feedback
	public enum RateFeedbackResult
	{
		/// <summary>
		/// None means the user chose neither to rate nor to send feedback.
		/// </summary>
		Rate, Feedback, None
	}
}
