/*
 * Shows the actions for one game result. The constructor builds an ActionsPageModel from the game,
 * binds the page to it and restores the saved play count. While the page is visible, the model's
 * OnBusyUpdate event drives the page's IsBusy flag. The count is written back to settings when the
 * page disappears. The Play Log and Set Alert items need a signed-in user; without one, an action
 * sheet of sign-in providers appears and the page navigates only after authorization succeeds.
 */
using System;

using Xamarin.Forms;

using Acr.UserDialogs;
using Microsoft.WindowsAzure.MobileServices;
using CalreRo.Common;
using CalreRo.Model;
using CalreRo.PageModel;

namespace CalreRo.Pages
{
	public partial class ActionsPage : ContentPage
	{
		private ActionsPageModel PageModel;

		public ActionsPage (GameResult Game) : base()
		{
			InitializeComponent ();
			this.BackgroundColor = Color.White;

			this.PageModel = new ActionsPageModel (Game);
			this.BindingContext = PageModel;

			// The count is restored before SetupPlayCountLabel runs so that the first label shows
			// the saved value.
			this.PageModel.PlayCount = Settings.DefaultGameDrawCount;

			SetupToolbar ();
			SetupPlayCountLabel ();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// The pick handlers return early while IsBusy is true, so clearing it here makes the
			// buttons usable again when the page returns.
			this.IsBusy = false;
			// The handler is added here and removed in OnDisappearing, so each appearance adds one
			// subscription and the model stops updating the page while it is hidden.
			this.PageModel.OnBusyUpdate += OnBusyUpdate;
		}

		protected override void OnDisappearing ()
		{
			this.PageModel.OnBusyUpdate -= OnBusyUpdate;
			// The current count is saved so the next ActionsPage the constructor builds starts
			// from it.
			Settings.DefaultGameDrawCount = this.PageModel.PlayCount;
			base.OnDisappearing ();
		}

		private void OnBusyUpdate(bool busy) {
			this.IsBusy = busy;
		}

		private void SetupToolbar()
		{
			// Clearing first means calling this again rebuilds the toolbar without duplicate
			// items.
			this.ToolbarItems.Clear ();

			// Set Alert and Play Log appear only when the model enables them; Game Log is always
			// added.
			if (PageModel.AlertsEnabled) {
				var alertsItem = new ToolbarItem {
					Icon = "alert.png",
					Text = "Set Alert",
					Order = ToolbarItemOrder.Primary,
				};

				alertsItem.Clicked += OnAlertsClicked;
				this.ToolbarItems.Add (alertsItem);
			}

			if (PageModel.HistoryEnabled) {
				var playLogItem = new ToolbarItem
				{
					Icon = "my_history.png",
					Text = "Play Log",
					Order = ToolbarItemOrder.Primary,
				};
				playLogItem.Clicked += OnPlayLogClicked;
				this.ToolbarItems.Add (playLogItem);
			}

			var gameLogItem = new ToolbarItem
			{
				Icon = "calendar.png",
				Text = "Game Log",
				Order = ToolbarItemOrder.Primary,
			};
			gameLogItem.Clicked += OnGameLogClicked;				
			this.ToolbarItems.Add(gameLogItem);
		}

		private void SetupPlayCountLabel()
		{
			if (PlayLabel != null) {
				var text = new FormattedString ();

				text.Spans.Add (new Span () {
					Text = "Play",
					FontSize = Device.OnPlatform<int> (26, 26, 32)
				});
				text.Spans.Add (new Span () {
					Text = System.Environment.NewLine
				});
				text.Spans.Add (new Span () {
					Text = ((int)PageModel.PlayCount).ToString (),
					FontSize = Device.OnPlatform<int> (40, 40, 70)
				}); 
				text.Spans.Add (new Span () {
					Text = System.Environment.NewLine
				});
				text.Spans.Add (new Span () {
					Text = ((int)PageModel.PlayCount == 1 ? "Game" : "Games"),
					FontSize = Device.OnPlatform<int> (26, 26, 32)
				});

				PlayLabel.FormattedText = text;
				// The label is fully opaque only when both history and alerts are enabled;
				// otherwise it is dimmed to 0.4.
				PlayLabel.Opacity = PageModel.HistoryEnabled && PageModel.AlertsEnabled ? 1.0 : 0.4;		
			}
		}

		private void OnSliderValueChanged (object sender, ValueChangedEventArgs e)
		{
			// FormattedText is built in code rather than bound, so it is rebuilt on each slider
			// change to show the new count.
			SetupPlayCountLabel ();
		}

		private void OnGameTitleBindingContextChanged (object sender, EventArgs e)
		{
			var label = (Label)sender;
			// The title comes from PageModel.GameResult, not from the label's new binding context.
			label.FormattedText = GameCellBuilder.BuildGameTitle (PageModel.GameResult);
		}

		private void OnGameDetailsBindingContextChanged (object sender, EventArgs e)
		{
			var label = (Label)sender;
			label.FormattedText = GameCellBuilder.BuildGameCell (PageModel.GameResult.LastNumbers);
		}

		async void OnRandomClicked (object sender, System.EventArgs e)
		{
			// This ignores taps while an earlier request has the page busy.
			if (IsBusy)
				return;

			if (!Settings.DialogRandomPicksDisplayed) {
				// The flag is set before the dialog is awaited, so the explanation appears only on
				// the first use.
				Settings.DialogRandomPicksDisplayed = true;
				await UserDialogs.Instance.AlertAsync ("Use this to generate completely random numbers for this game.", Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
			}

			// false asks the model for random numbers; OnProbableClicked passes true for probable
			// ones.
			await PageModel.GetNumbersAsync(false);
		}

		async void OnProbableClicked (object sender, System.EventArgs e)
		{
			if (IsBusy)
				return;

			if (!Settings.DialogProbablePicksDisplayed) {
				Settings.DialogProbablePicksDisplayed = true;
				await UserDialogs.Instance.AlertAsync (
					"Use this to generate probable numbers for this game. These numbers are computed based on all past winning numbers and could be your best chance of claiming a jackpot." +
					Environment.NewLine + Environment.NewLine +
					"No guarantees of course!", Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
			}
			await PageModel.GetNumbersAsync(true);
		}

		async void ShowPlayLog(MobileServiceAuthenticationProvider provider)
		{
			// A failed or refused sign-in leaves the user on this page.
			bool authorized = await PageModel.RequestAuthorization (provider);
			if (authorized) {
				var page = new PlayLogPage (PageModel.GameResult);
				await this.Navigation.PushAsync (page);
			}
		}

		async void OnPlayLogClicked(object sender, EventArgs e)
		{
			// A user who is already signed in skips the provider sheet.
			if (App.AuthenticatedUser != null) {
				var page = new PlayLogPage (PageModel.GameResult);
				await this.Navigation.PushAsync (page);
				return;
			}

			var config = new ActionSheetConfig ().SetTitle (Constants.AuthenticationTitle);
			config.Add (Constants.Facebook, () => ShowPlayLog (MobileServiceAuthenticationProvider.Facebook));
			config.Add (Constants.Google, () => ShowPlayLog (MobileServiceAuthenticationProvider.Google));
			config.Add (Constants.Twitter, () => ShowPlayLog (MobileServiceAuthenticationProvider.Twitter));

			// On Windows Phone, Cancel is added as an ordinary option with an empty action;
			// elsewhere it is set as the sheet's cancel button.
			if (Device.OS == TargetPlatform.WinPhone)
				config.Add (Constants.BUTTON_CANCEL, () => { });
			else
				config.SetCancel (Constants.BUTTON_CANCEL, () => { });
			UserDialogs.Instance.ActionSheet (config);
		}

		async void OnGameLogClicked(object sender, EventArgs e)
		{
			var page = new GameLogPage(PageModel.GameResult);
			await this.Navigation.PushAsync (page);
		}

		async void ShowAlerts(MobileServiceAuthenticationProvider provider)
		{
			bool authorized = await PageModel.RequestAuthorization (provider);
			if (authorized) {
				var page = new AlertsPage (PageModel.GameResult);
				await this.Navigation.PushAsync (page);
			}
		}

		async void OnAlertsClicked(object sender, EventArgs e)
		{
			// This uses the same sign-in flow as OnPlayLogClicked, but leads to AlertsPage.
			if (App.AuthenticatedUser != null) {
				var page = new AlertsPage (PageModel.GameResult);
				await this.Navigation.PushAsync (page);
				return;
			}

			var config = new ActionSheetConfig ().SetTitle (Constants.AuthenticationTitle);
			config.Add (Constants.Facebook, () => ShowAlerts(MobileServiceAuthenticationProvider.Facebook));
			config.Add (Constants.Google, () => ShowAlerts(MobileServiceAuthenticationProvider.Google));
			config.Add (Constants.Twitter, () => ShowAlerts(MobileServiceAuthenticationProvider.Twitter));
			if (Device.OS == TargetPlatform.WinPhone)
				config.Add (Constants.BUTTON_CANCEL, () => { });
			else
				config.SetCancel (Constants.BUTTON_CANCEL, () => { });
			UserDialogs.Instance.ActionSheet (config);
		}
	}
}
