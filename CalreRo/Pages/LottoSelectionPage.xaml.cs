/*
 * Lets the user pick a game locale from a list grouped by country, restores the saved country and
 * state as the current choice, and saves the new choice when Continue is pressed. The constructor
 * loads the data before it sets the binding context and builds the XAML. The authentication state
 * feeds ShowControls and, together with the upgrade status on iOS, decides whether an options
 * toolbar item appears. That menu offers purchase restore, rating and feedback, and logout, and
 * the toolbar is rebuilt after a logout. Continue either pops back or shows the game page,
 * depending on a flag passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using CalreRo.AppRater;
using CalreRo.Common;
using CalreRo.Interfaces;
using CalreRo.Model;
using XLabs.Ioc;
using XLabs.Platform.Services;
using Xamarin.Forms;

namespace CalreRo.Pages
{
    public partial class LottoSelectionPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor. Continue pops this page when it is true and calls
        /// App.ShowGamePage when it is false.
        /// </summary>
        private readonly bool PopOnSelection;
        private GameLocale _SelectedLocale;
        private ObservableCollection<ListViewGrouping<string, GameLocale>> _Games;
        private bool _isAuthenticated;
        private bool _showControls;

        public LottoSelectionPage(bool PopOnSelection)
        {
            this.PopOnSelection = PopOnSelection;

            // Runs before BindingContext and InitializeComponent, so Games and SelectedLocale
            // already hold values when the page becomes its own binding context.
            LoadData();

            BindingContext = this;

            InitializeComponent();

            if (SelectedLocale != null)
            {
                Title = SelectedLocale.StateName;
            }

            // This setter also sets ShowControls. SetupToolbar below reads IsAuthenticated, so it
            // has to run after this line.
            IsAuthenticated = App.AuthenticatedUser != null;

            SetupToolbar();
        }

        #region public properties

        public GameLocale SelectedLocale
        {
            get { return _SelectedLocale; }
            set
            {
                if (_SelectedLocale == value)
                {
                    return;
                }
                _SelectedLocale = value;
                OnPropertyChanged("SelectedLocale");
            }
        }

        public ObservableCollection<ListViewGrouping<string, GameLocale>> Games
        {
            get { return _Games; }
            set { 
                if (_Games == value)
                {
                    return;
                }
                _Games = value;
                OnPropertyChanged("Games");
            }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set
            {
                if (_isAuthenticated == value)
                {
                    return;
                }
                _isAuthenticated = value;
                OnPropertyChanged("IsAuthenticated");
                // No other code here sets ShowControls, so it follows the authentication state.
                ShowControls = _isAuthenticated;
            }
        }

        public bool ShowControls
        {
            // Also needs a saved game state. A change to Settings.SelectedGameState alone raises
            // no notification; only a change to _showControls does.
            get { return !string.IsNullOrEmpty(Settings.SelectedGameState) && _showControls; }
            set
            {
                if (_showControls == value)
                {
                    return;
                }
                _showControls = value;
                OnPropertyChanged("ShowControls");
            }
        }

        #endregion

        #region private members

        private void SetupToolbar()
        {
            // SetupToolbar runs again after logout, and without this Clear the options item would
            // be added twice.
            ToolbarItems.Clear();

            var appUpgrader = Resolver.Resolve<IAppUpgrade>();
            
            bool GameSelected = !string.IsNullOrEmpty(Settings.SelectedGameState);
            
            // On iOS the menu also appears for users who have not upgraded, because the menu then
            // holds Restore Purchases. On other platforms only authenticated users see it, and in
            // every case a game state must be saved.
            bool ShowMenu = Device.OS == TargetPlatform.iOS ? IsAuthenticated || !appUpgrader.IsUpgraded() : IsAuthenticated;

            if (ShowMenu && GameSelected)
            {
                var settings = new ToolbarItem
                    {
                        Icon = "hamburger.png",
                        Text = "Options",
                        Order = ToolbarItemOrder.Primary
                    };
                settings.Clicked += OnMenuClicked;
                ToolbarItems.Add(settings);
            }
            
        }

        private void OnMenuClicked(object sender, EventArgs e)
        {
            var config = new ActionSheetConfig();

            if (Device.OS == TargetPlatform.iOS)
            {
                var appUpgrader = Resolver.Resolve<IAppUpgrade>();
                if (!appUpgrader.IsUpgraded())
                {
                    config.Add("Restore Purchases", appUpgrader.RestorePurchases);
                }    
            }
            
            config.Add("Rate / Feedback", Feedback);
            if (IsAuthenticated)
            {
                // Windows Phone gets Logout as an ordinary action. Other platforms show it as the
                // destructive button.
                if(Device.OS == TargetPlatform.WinPhone)
                {
                    config.Add("Logout", Logout);
                }
                else
                {
                    config.SetDestructive("Logout", Logout);
                }
                
            }
            // The cancel action is empty, so it only closes the sheet.
            config.SetCancel(Constants.BUTTON_CANCEL, () => { });
        
            UserDialogs.Instance.ActionSheet(config);
        }

        private async void Logout()
        {
            var appUpgrader = Resolver.Resolve<IAppUpgrade>();
            string message;
            // Upgraded users get an extra warning that logging out disables game alerts.
            if (appUpgrader.IsUpgraded())
            {
                message = "Logging out will disable all game alerts." + Environment.NewLine + Environment.NewLine +
                          "Do you want to logout?";
            }
            else
            {
                message = "Do you want to logout?";
            }

            var confirmed = await UserDialogs.Instance.ConfirmAsync(message, "Confirmation", "Yes", "No");
            if(confirmed)
            {
                // The finally block resets IsBusy even if clearing the authorization throws. In
                // that case IsAuthenticated stays true and the toolbar is not rebuilt.
                IsBusy = true;
                try
                {
                    await DependencyService.Get<IPlatformAuth>().ClearAuthorizationAsync();
                    IsAuthenticated = false;
                    SetupToolbar();    
                }
                finally
                {
                    IsBusy = false;
                }
                
            }
        }

        private void LoadData()
        {
            var locales = new List<GameLocale>();
            // Every country's locales go into one flat list. A locale that matches both the saved
            // country and the saved state becomes SelectedLocale, and if several match, the last
            // one wins.
            var countries = Common.XmlHelper.Instance.Countries.ToList();

            var selectedCountry = Settings.SelectedGameCountry;
            var selectedState = Settings.SelectedGameState;

            foreach (var country in countries)
            {
                foreach (var locale in country.GameLocales)
                {
                    locales.Add(locale);
                    if (locale.Country.Equals(selectedCountry) &&
                        locale.StateId.Equals(selectedState))
                    {
                        SelectedLocale = locale;
                    }
                }
            }

            // Sorts by country and then groups each country under its name. For example, locales
            // with countries B, A, A give group A with two items, then group B with one. The sort
            // is stable, so locales keep their source order within a country.
            var query =
                from item in locales
                orderby item.Country
                group item by item.Country
                    into itemGroup
                    select new ListViewGrouping<string, GameLocale>(itemGroup.Key, itemGroup);

            Games = new ObservableCollection<ListViewGrouping<string, GameLocale>>(query);

        }


        #endregion

        #region event handlers

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared. The current choice and title are
            // then kept.
            if (e.SelectedItem == null)
            {
                return;
            }
            SelectedLocale = (GameLocale)((ListView)sender).SelectedItem;
            Title = SelectedLocale.StateName;
        }


        private void Feedback()
        {
            var feedbackdialog = new RateFeedbackDialog(Constants.FEEDBACK_EMAIL, Constants.APP_NAME, Constants.APP_ID);
            feedbackdialog.RateMessage = Constants.RATING_MESSAGE;
            feedbackdialog.RateCancelLabel = Constants.BUTTON_NO_THANKS;
            feedbackdialog.RateButtonLabel = Constants.BUTTON_RATE;
            feedbackdialog.FeedbackMessage = Constants.FEEDBACK_MESSAGE;
            feedbackdialog.FeedbackCancelLabel = Constants.BUTTON_NO_THANKS;
            feedbackdialog.FeedbackButtonLabel = Constants.BUTTON_FEEDBACK;
            // The completion handler does nothing, so no result of the dialog is used.
            feedbackdialog.RateFeedbackCompleted += (s, args) =>
                {
                };
            feedbackdialog.Show(this);
        }

        private async void OnContinueClicked(object sender, EventArgs e)
        {
            // With no locale chosen, the saved settings stay as they were, but navigation still
            // goes ahead.
            if (SelectedLocale != null)
            {
                Settings.SelectedGameCountry = SelectedLocale.Country;
                Settings.SelectedGameState = SelectedLocale.StateId;
            }

            if(PopOnSelection)
			{
				await Navigation.PopAsync();
			}
			else
			{
				App.ShowGamePage();
			}
        }


        private void OnSelectionBindingContextChanged(object sender, EventArgs e)
        {
            var view = (ContentView) sender;
            // Hides the view until a locale is chosen. It is only re-evaluated when the view's
            // binding context changes, not on later selections.
            view.IsVisible = SelectedLocale != null;
        }

        private void OnCurrentSelectionBindingContextChanged(object sender, EventArgs e)
        {
            // With no locale selected, the label keeps whatever text it already has.
            if (SelectedLocale == null)
            {
                return;
            }
            var label = (Label)sender;
            label.Text = String.Format("{0} is selected", SelectedLocale.StateName);
        }
        #endregion
    }
}
