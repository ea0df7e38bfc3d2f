/*
 * Builds a tabbed page with one tab per country from XmlHelper.Instance.Countries, where each tab
 * lists that country's game locales by state name. Picking a row stores the locale in
 * SelectedLocale. Continue copies its country and state id into Settings, then either pops back or
 * shows the game page, depending on the flag passed at construction. The toolbar is built from
 * current state: Logout only when a user is authenticated and rating only once a game state has
 * been saved, so it is rebuilt after logging out.
 */
using System;
using Xamarin.Forms;
using CalreRo.Model;
using CalreRo.AppRater;
using CalreRo.Common;
using Acr.UserDialogs;
using CalreRo.Interfaces;

namespace CalreRo.Pages
{
    public partial class LottoSelectionWinPhonePage : TabbedPage
    {
        /// <summary>
        /// Set by the caller: true returns to the previous page on Continue, and false opens the
        /// game page through App.
        /// </summary>
        bool PopOnSelection;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		GameLocale _selectedlocale;

        public LottoSelectionWinPhonePage(bool PopOnSelection)
        {
            this.PopOnSelection = PopOnSelection;
            InitializeComponent();
            Layout();
            SetupToolbar();
        }

        public GameLocale SelectedLocale
        {
            get { return _selectedlocale; }
            set {
                // Only a different object reference raises the notification, so reselecting the
                // same locale instance changes nothing.
                if (ReferenceEquals(_selectedlocale, value))
                    return;
                _selectedlocale = value;
                OnPropertyChanged("SelectedLocale");
            }
        }


        void SetupToolbar()
        {
            // Clearing first lets this method run again after logout without duplicating items.
            ToolbarItems.Clear();

            if (App.AuthenticatedUser != null)
            {
                var logout = new ToolbarItem
                {
                    Icon = "logout.png",
                    Text = "Logout",
                    Order = ToolbarItemOrder.Primary
                };
                logout.Clicked += OnLogoutClicked;
                ToolbarItems.Add(logout);
            }

            var continueitem = new ToolbarItem
            {
                Icon = "continue.png",
                Text = "Continue",
                Order = ToolbarItemOrder.Primary
            };
            continueitem.Clicked += OnContinueClicked;
            ToolbarItems.Add(continueitem);

            // The rating item appears only when a state has already been stored, which Continue
            // does by writing Settings.SelectedGameState.
            if (!string.IsNullOrEmpty(Settings.SelectedGameState))
            {
                var feedback = new ToolbarItem
                {
                    Icon = "star.png",
                    Text = "rating",
                    Order = ToolbarItemOrder.Primary
                };
                feedback.Clicked += OnFeedbackClicked;
                ToolbarItems.Add(feedback);
            }
        }

        void OnFeedbackClicked(object sender, EventArgs e)
        {
            var ratebox = new RateFeedbackDialog(Constants.FEEDBACK_EMAIL, Constants.APP_NAME, Constants.APP_ID);
            ratebox.RateMessage = Constants.RATING_MESSAGE;
            ratebox.RateCancelLabel = Constants.BUTTON_NO_THANKS;
            ratebox.RateButtonLabel = Constants.BUTTON_RATE;
			ratebox.FeedbackMessage = Constants.FEEDBACK_MESSAGE;
			ratebox.FeedbackCancelLabel = Constants.BUTTON_NO_THANKS;
			ratebox.FeedbackButtonLabel = Constants.BUTTON_FEEDBACK;
            ratebox.RateFeedbackCompleted += (s, args) => 
            {
            };

            ratebox.Show(this);
        }

        async void OnLogoutClicked(object sender, EventArgs e)
        {
            if (await UserDialogs.Instance.ConfirmAsync(
                    "Logging out will disable all game alerts." + Environment.NewLine + Environment.NewLine +
                    "Do you want to logout?", "Confirmation", "Yes", "No"))
            {
                // The finally block resets IsBusy even if clearing authorization throws, so the
                // page is never left busy.
                IsBusy = true;

                try
                {
                    await DependencyService.Get<IPlatformAuth>().ClearAuthorizationAsync();
                    // Rebuilding checks App.AuthenticatedUser again, and that value decides
                    // whether Logout is still offered.
                    SetupToolbar();
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        void Layout()
        {
            // Each tab takes its title from the normalized Country value; for example, "U.S.A."
            // shows as "USA" on Windows Phone.
            foreach (var country in XmlHelper.Instance.Countries)
            {
                var content = new ContentPage
                {
                    Title = country.Country
                };

                var listView = new ListView
                {
                    ItemsSource = country.GameLocales,
                    HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand,
                    SeparatorColor = Constants.TextColor,
                    ItemTemplate = new DataTemplate(() =>
                        {
                            // The template builds a fresh label for each row and binds it to
                            // StateName on the GameLocale shown in that row.
                            Label lb = new Label 
								{ 
									TextColor = Constants.TextColor,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))							
								};
                            lb.SetBinding(Label.TextProperty, "StateName");

							return new ViewCell{ View = new ContentView{ Padding = new Thickness(10, 8), Content = lb} };
                        })
                };
                // Every tab's list shares this handler, so the latest selection on any tab wins.
                listView.ItemSelected += OnItemSelected;

                content.Content = listView;

                Children.Add(content);
            }
        }

		void OnItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// A cleared selection arrives as null, and returning here keeps the previously chosen
			// locale.
			if (e.SelectedItem == null)
				return;

			this.SelectedLocale = (GameLocale)((ListView)sender).SelectedItem;
        }

		async void OnContinueClicked (object sender, EventArgs e)
		{
            // With no selection, Settings keeps its earlier values and navigation still proceeds.
            if (this.SelectedLocale != null)
            {
                Settings.SelectedGameCountry = this.SelectedLocale.Country;
                Settings.SelectedGameState = this.SelectedLocale.StateId;
            }

			if (PopOnSelection)
				await this.Navigation.PopAsync( true );
			else
				App.ShowGamePage ();
        }
    }
}
