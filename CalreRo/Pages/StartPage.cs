/*
 * Runs the first load of the lottery data and shows its outcome. The page listens to the XmlLoader
 * singleton only while visible, and the loader's events flip the page model between loading, data
 * and error states. On success it jumps straight to the game page if a valid game was already
 * chosen; otherwise it shows Continue. On error it shows the message and a retry button.
 */
namespace CalreRo.Pages
{
	using System;

	using XLabs.Platform.Services;
	using Xamarin.Forms;

	using CalreRo.PageModel;
    using CalreRo.Common;

	public partial class StartPage : ContentPage
	{
		#region Constructors and Destructors

		private StartPageModel PageModel;

		/// <summary>
		/// Initializes a new instance of the StartPage class.
		/// </summary>
		public StartPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			this.PageModel = new StartPageModel();
			// The model raises OnPulsate to ask for the Continue button bounce.
			this.PageModel.OnPulsate += OnPulsate;
			this.BindingContext = this.PageModel;
			// Set before InitializeComponent so the bound views first show the loading state.
			this.PageModel.IsInitializing = true;

			InitializeComponent();
		}

		private bool _initialized;

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Subscribing here and unsubscribing in OnDisappearing stops handlers from stacking on
			// each return and from reacting while another page is on top.
			XmlLoader.Instance.OnReady += OnReady;
			XmlLoader.Instance.OnError += OnError;
			XmlLoader.Instance.OnBusyUpdate += OnBusyUpdate;

			// _initialized makes the first load run only once. Returning from a pushed page fires
			// OnAppearing again and reloads only while no outcome has been shown.
			if (!_initialized)
			{
				_initialized = true;

				IsBusy = true;
				await XmlLoader.Instance.InitializeAsync();
				await XmlHelper.Instance.InitializeAsync(false);
				OnPulsate();
			}
			else if (this.PageModel.IsInitializing)
			{
				// A load that ended while another page was on top went unheard, so it runs again.
				await XmlLoader.Instance.InitializeAsync();
			}
		}

		private void OnBusyUpdate(bool busy)
		{
			IsBusy = busy;
		}

		protected override void OnDisappearing()
		{
			XmlLoader.Instance.OnReady -= OnReady;
			XmlLoader.Instance.OnError -= OnError;
			XmlLoader.Instance.OnBusyUpdate -= OnBusyUpdate;

			base.OnDisappearing();
		}

		private void OnError(Exception e)
		{
			IsBusy = false;

			// Message
			this.PageModel.ErrorMessage =
				e.Message + System.Environment.NewLine + "Try again if you're feeling lucky.";

			SetMode(true);
		}

		private void OnReady()
		{
			IsBusy = false;

			// With a valid saved game, the start page is skipped by replacing the main page with a
			// new navigation root.
			if (!XmlHelper.Instance.UserSelectedValidGameId())
            {
				SetMode(false);
            }
            else
            {
                App.ShowGamePage();
            }
		}

		private void SetMode(bool IsError)
		{
			// After this, exactly one of HasData and HasError is true; for example, SetMode(true)
			// gives HasData false and HasError true.
			this.PageModel.IsInitializing = false;
			this.PageModel.HasData = !IsError;
			this.PageModel.HasError = IsError;
		}

		private void ResetMode()
		{
			// Returning to loading makes OnAppearing's reload branch apply again.
			this.PageModel.IsInitializing = true;
			this.PageModel.HasData = false;
			this.PageModel.HasError = false;
		}

        private async void OnContinueClicked(object sender, EventArgs e)
        {
            if (Device.OS == TargetPlatform.WinPhone)
            {
                await this.Navigation.PushAsync(new LottoSelectionWinPhonePage(false));
            }
            else
            {
                await this.Navigation.PushAsync(new LottoSelectionPage(false));
            }
        }

		private async void OnLegalButtonClicked(object sender, EventArgs e)
		{
			await this.Navigation.PushAsync(new LegalPage());
		}

		private async void OnRetryClicked(object sender, EventArgs e)
		{
			ResetMode();
			await XmlLoader.Instance.InitializeAsync();
		}

		private void OnPulsate()
		{
			// The three scales run one after another: 0.85 over 100 ms, 1.3 over 50 ms, then 1.0
			// over 250 ms.
			Device.BeginInvokeOnMainThread(async () => 
			{
				await this.ContinueButton.ScaleTo(0.85, 100);
				await this.ContinueButton.ScaleTo(1.3, 50);
				await this.ContinueButton.ScaleTo(1.0, 250);
			});
		}

		#endregion
	}
}
