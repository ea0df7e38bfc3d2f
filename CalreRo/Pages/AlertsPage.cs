/*
 * Lets the user set jackpot alerts for one game result, backed by an AlertsPageModel that is
 * created in the constructor and bound as the binding context. Each time the page appears, it
 * subscribes to the model's busy notifications, initializes the model and fades the main layout
 * in. The first time only, it also shows a dialog explaining thresholds, and it unsubscribes from
 * busy notifications when it disappears. Saving goes through CheckUpgrade, so only an upgraded app
 * reaches the model's Save, and a successful save pops the page.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PCLStorage;

using Newtonsoft.Json;

using Acr.UserDialogs;
using XLabs.Ioc;

using CalreRo.Model;
using CalreRo.PageModel;
using CalreRo.Common;
using CalreRo.Interfaces;

namespace CalreRo.Pages
{
	public partial class AlertsPage : ContentPage
	{
		private AlertsPageModel PageModel;

		public AlertsPage(GameResult GameResult)
		{
			PageModel = new AlertsPageModel( GameResult );
			BindingContext = PageModel;

			InitializeComponent();

			BackgroundColor = Color.White;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Subscribing before Init lets busy changes during initialization toggle IsBusy.
			PageModel.OnBusyUpdate += OnBusyUpdate;
			await PageModel.Init();

			await MainLayout.FadeTo(1, 250);

			// If dialog hasn't been shown, show dialog explaining threshold value
			//
			if( !Settings.DialogJackpotAlertsDisplayed )
			{
				// The flag is set before the dialog is awaited, so it counts as shown even if the
				// alert is never dismissed.
				Settings.DialogJackpotAlertsDisplayed = true;

				await UserDialogs.Instance.AlertAsync( "Enable alerts to receive a push notification anytime the jackpot reaches the amount you specify." + System.Environment.NewLine +
				                                       System.Environment.NewLine + 
				                                       "Set the threshold amount to '0' to get alerted anytime the jackpot changes.",
				                                       Constants.InfoDialogTitle, 
				                                       Constants.BUTTON_OKAY );
			}
		}

		protected override void OnDisappearing()
		{
			PageModel.OnBusyUpdate -= OnBusyUpdate;

			base.OnDisappearing();
		}

		void OnBusyUpdate(bool busy)
		{
			IsBusy = busy;
		}

		async void OnSaveClicked(object sender, EventArgs e)
		{
			if (await CheckUpgrade() == false)
			{
				return;
			}

			var SaveSuccessful = await PageModel.Save();

			if ( SaveSuccessful == true )
			{
				await Navigation.PopAsync();
			}
		}

		async void OnAlertsListClicked(object sender, EventArgs e)
		{
			var list = new AlertsListPage();
			await Navigation.PushAsync(list);
		}

		private async Task<bool> CheckUpgrade()
		{
			var AppUpgrade = Resolver.Resolve<IAppUpgrade>();

			// Only check for Upgrade if our local DB is not unlocked
			//
			if (AppUpgrade.IsUpgraded() == false)
			{
				if (AppUpgrade.CanMakePayments() == false)
				{
					await UserDialogs.Instance.AlertAsync(Constants.UPGRADE_APP_NO_PAYMENTS, Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
					return false;
				}

				var confirm = await UserDialogs.Instance.ConfirmAsync(Constants.UPGRADE_APP_MESSAGE, Constants.UPGRADE_APP_TITLE, Constants.BUTTON_UPGRADE, Constants.BUTTON_MAYBE_LATER);

				if (confirm == true)
				{
					AppUpgrade.Upgrade();
				}

				// Returns false even after Upgrade() is started, so this save attempt is abandoned
				// whatever the purchase outcome.
				return false;
			}

			return true;
		}
	}
}
