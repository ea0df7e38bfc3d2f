/*
 * Code-behind for the lotto results list page, bound to a LottoResultsPageModel. While the page is
 * visible it listens to busy and error events from the model and the shared XmlLoader, and it
 * unsubscribes when hidden. When the model is flagged as modified, appearing reloads it, scrolls
 * to the first result and shows a one-time hint. A one-shot timer started at construction may show
 * an upgrade prompt, whose answer reschedules or ends later prompts through Settings. Tapping a
 * result opens an ActionsPage, and the toolbar handlers open game setup or send an SMS invitation.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using CalreRo.Common;
using CalreRo.Interfaces;
using CalreRo.Model;
using CalreRo.PageModel;
using XLabs.Ioc;
using Xamarin.Forms;

namespace CalreRo.Pages
{
	public partial class LottoResultsPage : ContentPage
	{
		private readonly LottoResultsPageModel PageModel;
		private bool navigationLocked;

		public LottoResultsPage()
		{
			PageModel = new LottoResultsPageModel();
			// The context is set before InitializeComponent, so the controls created there inherit
			// the page model.
			BindingContext = PageModel;

			InitializeComponent();

			// Returning false makes this fire once, 30 seconds after construction. A null trigger
			// date or an already displayed flag means no prompt.
			Device.StartTimer(new TimeSpan(0, 0, 30), () =>
			{
				var date = Settings.DialogUpsaleTriggerDate;
				if (!Settings.DialogUpsaleDisplayed && date != null)
				{
					if (DateTime.Now >= date.GetValueOrDefault())
					{
                        UpsalePurchase();
					}
				}

				return false;
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Each subscription here has a matching removal in OnDisappearing, so a hidden page
			// stops getting XmlLoader events.
			PageModel.OnBusyUpdate += OnBusyUpdate;
			XmlLoader.Instance.OnBusyUpdate += OnBusyUpdate;
			XmlLoader.Instance.OnError += OnDownloadError;

			// Only a modified model is set up again. The 100 ms timer defers the scroll and the
			// hint until after OnAppearing returns, and the scroll is skipped when there are one
			// or fewer results.
			if (PageModel.IsModified)
			{
				PageModel.Setup();

				Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
				{
					if (PageModel.Results.Count > 1)
					{
						ResultsListView.ScrollTo(PageModel.Results.First(), ScrollToPosition.MakeVisible, true);
					}

					ShowGameOverview();

					return false;
				});
			}
			else if (Device.OS == TargetPlatform.WinPhone)
			{
				// This header is cleared again in OnDisappearing.
				PageModel.WinPhoneHeaderText = PageModel.GameLocale.StateName;
			}
		}

		protected override void OnDisappearing()
		{
			PageModel.OnBusyUpdate -= OnBusyUpdate;
			XmlLoader.Instance.OnBusyUpdate -= OnBusyUpdate;
			XmlLoader.Instance.OnError -= OnDownloadError;

			if (Device.OS == TargetPlatform.WinPhone)
			{
				PageModel.WinPhoneHeaderText = string.Empty;
			}

			base.OnDisappearing();
		}

		private void OnDownloadError(Exception e)
		{
			// Both busy flags are cleared before the alert, so the page does not stay busy behind
			// it.
			IsBusy = false;
			PageModel.ViewIsBusy = false;

			UserDialogs.Instance.Alert(e.Message, Constants.ErrorDialogTitle, Constants.BUTTON_OKAY);
		}

		private void OnBusyUpdate(bool busy)
		{
			IsBusy = busy;

			// The page's IsBusy follows every update, but the model flag is only ever cleared here
			// and never set.
			if (!busy && PageModel.ViewIsBusy)
			{
				PageModel.ViewIsBusy = false;
			}
		}

		private async void OnSetupClicked(object sender, EventArgs e)
		{
		    if (Device.OS == TargetPlatform.WinPhone)
		    {
		        await Navigation.PushAsync(new LottoSelectionWinPhonePage(true));
		    }
		    else
		    {
                await Navigation.PushAsync(new LottoSelectionPage(true));
		    }
        }

		private async void OnShareClicked(object sender, EventArgs e)
		{
            var phoneService = XLabs.Ioc.Resolver.Resolve<ILuckyPhoneService>();
            // A missing service or SMS support gives an alert instead of an invitation.
            if (phoneService == null || !phoneService.CanSendSMS)
            {
                await UserDialogs.Instance.AlertAsync("Text messaging doesn't appear to be enabled on your device.", Constants.ErrorDialogTitle, Constants.BUTTON_OKAY);
                return;
            }

            phoneService.SendInvitation("Get your lucky on with Lucky 4 You Lotto! http://share.example/app");
		}

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var game = (GameResult) e.SelectedItem;

            await Navigation.PushAsync(new ActionsPage(game));
            ((ListView)sender).SelectedItem = null;
        }

		private void OnGameDetailsBindingContextChanged(object sender, EventArgs e)
		{
			var label = (Label) sender;
			var game = (GameResult) label.BindingContext;

			// The context can be null while a cell is unbound, so nothing is formatted then.
			if (game == null)
			{
				return;
			}

			label.FormattedText = GameCellBuilder.BuildGameCell(game.LastNumbers);
		}

		private void OnGameTitleBindingContextChanged(object sender, EventArgs e)
		{
			var label = (Label) sender;
			var game = (GameResult) label.BindingContext;

			if (game == null)
			{
				return;
			}

			label.FormattedText = GameCellBuilder.BuildGameTitle(game);
		}

		private static async void ShowGameOverview()
		{
			if (!Settings.DialogGameOverviewDisplayed)
			{
				// The flag is saved before the alert, so the hint is not shown again.
				Settings.DialogGameOverviewDisplayed = true;
				await UserDialogs.Instance.AlertAsync("Tap on any game to see options, pick numbers, view past games and more!", Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
			}
		}

        private static async void UpsalePurchase()
        {
            IAppUpgrade appUpgrade = Resolver.Resolve<IAppUpgrade>();
            if (appUpgrade.IsUpgraded())
            {
                Settings.DialogUpsaleDisplayed = true;
                return;
            }

            bool upgrade = await UserDialogs.Instance.ConfirmAsync("Upgrade and increase your chances of winning!" + Environment.NewLine + Environment.NewLine + "You'll be able to keep track of the numbers you've played, pick numbers for multiple games and get notified when jackpots reach amounts that you choose.", "Get Even Luckier", "Unlock Now", "Maybe Later");
            if (!upgrade)
            {
                // Declining moves the trigger 14 days out. A page constructed after that date
                // prompts again.
                Settings.DialogUpsaleTriggerDate = DateTime.Now.AddDays(14);
                return;
            }

            // Accepting sets the flag before Upgrade, so the prompt does not return.
            Settings.DialogUpsaleDisplayed = true;
            appUpgrade.Upgrade();
        }
	}
}
