using System;

using CalreRo.AppRater.Abstractions;

using Xamarin.Forms;

namespace CalreRo.AppRater
{
	/// <summary>
	/// Asks the user to rate the app and, when declined, to send feedback instead.
	/// </summary>
	public class RateFeedbackDialog
	{
		private readonly string email;
		private readonly string appName;
		private readonly string appId;

		public RateFeedbackDialog(string email, string appName, string appId)
		{
			this.email = email;
			this.appName = appName;
			this.appId = appId;
		}

		public string RateMessage { get; set; }

		public string RateCancelLabel { get; set; }

		public string RateButtonLabel { get; set; }

		public string FeedbackMessage { get; set; }

		public string FeedbackCancelLabel { get; set; }

		public string FeedbackButtonLabel { get; set; }

		public event EventHandler<RateFeedbackEventArgs> RateFeedbackCompleted;

		/// <summary>
		/// Reports Rate, Feedback or None through RateFeedbackCompleted once the user has answered.
		/// </summary>
		public async void Show(Page page)
		{
			var result = RateFeedbackResult.None;

			if (await page.DisplayAlert(appName, RateMessage, RateButtonLabel, RateCancelLabel))
			{
				AppRater.Instance.RateApp(appId);
				result = RateFeedbackResult.Rate;
			}
			else if (await page.DisplayAlert(appName, FeedbackMessage, FeedbackButtonLabel, FeedbackCancelLabel))
			{
				DependencyService.Get<IEmailComposer>().SendEmail(email, appName + " Feedback", string.Empty);
				result = RateFeedbackResult.Feedback;
			}

			if (RateFeedbackCompleted != null)
			{
				RateFeedbackCompleted(this, new RateFeedbackEventArgs(result));
			}
		}
	}
}
