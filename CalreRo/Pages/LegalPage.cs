/*
 * Shows a fixed legal notice as one label in a scroll view, so the text can scroll on small
 * screens.
 */
using CalreRo.Common;
using Xamarin.Forms;

namespace CalreRo.Pages
{
	/// <summary>
	/// The legal notice, opened from the start page.
	/// </summary>
	public class LegalPage : ContentPage
	{
		public LegalPage()
		{
			Title = "Legal";

			// The two new lines put a blank line between the paragraphs.
			Content = new ScrollView {
				Content = new Label {
					Margin = new Thickness(20),
					TextColor = Constants.DarkTextColor,
					Text = Constants.APP_NAME + " shows lottery results for information only. Results, jackpots and draw dates may contain errors; " +
						"always check them with the official lottery before claiming a prize." + System.Environment.NewLine + System.Environment.NewLine +
						"Picked numbers are suggestions and do not improve the odds of winning. You must be of legal age to play."
				}
			};
		}
	}
}
