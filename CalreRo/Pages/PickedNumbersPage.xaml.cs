/*
 * A Xamarin.Forms page that shows the number picks held by the ActionsPageModel it is given, using
 * that model as its binding context. While the page is visible it listens to the model's busy and
 * game-loaded events: it copies busy state onto IsBusy and, after a multi-game pick, counts the
 * use and prompts users who have not upgraded. Labels in the list cells are filled from
 * GameCellBuilder when their binding context changes. Saving a pick to history and opening the
 * play log both need a signed-in user. If App.AuthenticatedUser is null, an action sheet offers
 * Facebook, Google or Twitter, and the chosen provider goes to RequestAuthorization before either
 * action continues.
 */
using CalreRo.Common;
using CalreRo.Interfaces;
using CalreRo.Model;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using Microsoft.WindowsAzure.MobileServices;
using XLabs.Ioc;
using CalreRo.PageModel;

namespace CalreRo.Pages
{
    public partial class PickedNumbersPage : ContentPage
    {
        /// <summary>
        /// Set only once, through the private PageModel setter called from the constructor.
        /// </summary>
        private ActionsPageModel pageModel;

        public PickedNumbersPage(ActionsPageModel PageModel)
        {
            // Assigned before InitializeComponent so the page's BindingContext is already the
            // model when the XAML children are created and inherit it.
            this.PageModel = PageModel;

            BindingContext = this.PageModel;

            InitializeComponent();
        }

        public CalreRo.PageModel.ActionsPageModel PageModel
        {
            get
            {
                return pageModel;
            }
            private set
            {
                // Assigning the same instance again returns early and raises no PropertyChanged
                // notification.
                if (pageModel == value)
                {
                    return;
                }

                pageModel = value;
                OnPropertyChanged("PageModel");
            }
        }

        // ====================== EVENTS ========================

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Attached on every appearance and removed in OnDisappearing, so they come back when
            // the page shows again after the play log.
            PageModel.OnBusyUpdate += OnBusyUpdate;
            PageModel.OnGameLoaded += OnGameLoaded;

            // The flag is set before the await, so the hint appears only once even if the page
            // reappears while the alert is still open. AddToHistory also sets this flag, so a user
            // who saves before seeing the hint never gets it.
            if (Settings.DialogSaveHistoryDisplayed == false)
            {
                Settings.DialogSaveHistoryDisplayed = true;
                var msg = string.Format("{0} to add games to history so that you can track the numbers that you've played.",
                                        Device.OS == TargetPlatform.iOS ? "Left-swipe" : "Long-press");
                await UserDialogs.Instance.AlertAsync(msg, Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
            }
        }

        /// <summary>
        /// Removing the handlers before the base call keeps them from running while the page is
        /// hidden, and it balances the subscriptions in OnAppearing so they never stack up.
        /// </summary>
        protected override void OnDisappearing()
        {
            PageModel.OnBusyUpdate -= OnBusyUpdate;
            PageModel.OnGameLoaded -= OnGameLoaded;

            base.OnDisappearing();
        }

        private async void OnGameLoaded()
        {
            // A single-game pick is not counted and shows no dialog. PlayCount is cast to int
            // before the comparison.
            if ((int)PageModel.PlayCount == 1)
            {
                return;
            }

            IAppUpgrade upgrade = Resolver.Resolve<IAppUpgrade>();
            // Each multi-game pick is counted, so the free uses count down.
            var currentCount = Settings.PickerCount + 1;
            Settings.PickerCount = currentCount;
            // The counter goes up even for upgraded users, but they see no dialog. The first
            // counted pick (count 1) is free and silent. At count 2 the message offers
            // MAX_FREEBIE_COUNT - 2 more uses, with "times" when more than one use is left and
            // "time" when exactly one is left.
            if (currentCount > 1 && !upgrade.IsUpgraded())
            {
                if (currentCount < Constants.MAX_FREEBIE_COUNT)
                {
                    var message = "Picking numbers for multiple games saves time but this is a premium feature that you'll only be able to use {0} more {1}." + Environment.NewLine +
                                  Environment.NewLine +
                                  "Why not upgrade?";
                    var msg = string.Format(message, Constants.MAX_FREEBIE_COUNT - currentCount, (Constants.MAX_FREEBIE_COUNT - currentCount) > 1 ? "times" : "time");

                    var result = await UserDialogs.Instance.ConfirmAsync(msg, Constants.InfoDialogTitle, Constants.BUTTON_UPGRADE, Constants.BUTTON_MAYBE_LATER);
                    if (result == true)
                    {
                        upgrade.Upgrade();
                    }
                }
                else
                {
                    // Reached once the count is at or above MAX_FREEBIE_COUNT. From then on every
                    // multi-game pick shows the "not available" confirmation.
                    if (!upgrade.IsUpgraded())
                    {
                        var result = await UserDialogs.Instance.ConfirmAsync("Picking numbers for multiple games is not available without upgrading. Until then, the app is limited to picking numbers for just one game at a time." + Environment.NewLine +
                                                             Environment.NewLine +
                                                             "Why not upgrade?", Constants.InfoDialogTitle, Constants.BUTTON_UPGRADE, Constants.BUTTON_MAYBE_LATER);

                        if (result == true)
                        {
                            upgrade.Upgrade();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised by the model so the page's platform busy indicator follows the model's
        /// long-running work.
        /// </summary>
        private void OnBusyUpdate(bool busy)
        {
            IsBusy = busy;
        }

        /// <summary>
        /// Clearing the selection stops rows from staying highlighted. Setting it to null raises
        /// this event again with a null item, which the early return absorbs.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }

        private void OnGameTitleBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            // Built from the model's GameResult, not from the label's own binding context.
            label.FormattedText = GameCellBuilder.BuildGameTitle(PageModel.GameResult);
        }

        private void OnPickTitleBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;

            if (label.BindingContext == null)
            {
                return;
            }

            var game = (GameResult)label.BindingContext;
            if (game == null)
            {
                return;
            }

            // The 1-based position of this pick in PageModel.Picks. The first pick gets 1. A game
            // missing from the list gives IndexOf -1, so pickOrder is 0.
            var pickOrder = PageModel.Picks.IndexOf(game) + 1;
            label.FormattedText = GameCellBuilder.BuildPickTitle(pickOrder);
        }

        private void OnGameDetailsBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;

            if (label.BindingContext == null)
            {
                return;
            }

            var game = (GameResult)label.BindingContext;
            if (game == null)
            {
                return;
            }

            label.FormattedText = GameCellBuilder.BuildGameCell(game.LastNumbers);
        }

        private void OnSaveToHistoryClicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;

            if (menuItem.BindingContext == null)
            {
                return;
            }

            var game = (GameResult)menuItem.BindingContext;
            if (game == null)
            {
                return;
            }

            // A pick already saved to history is ignored, so repeated menu taps do not add it
            // twice.
            if (game.SavedToHistory)
            {
                return;
            }

            SavePicks(game);
        }

        private async void ShowPlayLog(MobileServiceAuthenticationProvider provider)
        {
            // If authorization fails, the page stays where it is and nothing else happens.
            var authenticated = await PageModel.RequestAuthorization(provider);
            if (authenticated)
            {
                var page = new PlayLogPage(PageModel.GameResult);
                await Navigation.PushAsync(page);
            }
        }

        private async void OnPlayLogClicked(object sender, EventArgs e)
        {
            // An already signed-in user goes straight to the play log with no provider prompt.
            if (App.AuthenticatedUser != null)
            {
                var page = new PlayLogPage(PageModel.GameResult);
                await Navigation.PushAsync(page);
            }
            else
            {
                var config = new ActionSheetConfig().SetTitle(Constants.AuthenticationTitle);

                config.Add(Constants.Facebook, () => ShowPlayLog(MobileServiceAuthenticationProvider.Facebook));
                config.Add(Constants.Google, () => ShowPlayLog(MobileServiceAuthenticationProvider.Google));
                config.Add(Constants.Twitter, () => ShowPlayLog(MobileServiceAuthenticationProvider.Twitter));

                // On Windows Phone, cancel is added as an ordinary option. On other platforms it
                // is set as the sheet's dedicated cancel button.
                if (Device.OS == TargetPlatform.WinPhone)
                {
                    config.Add(Constants.BUTTON_CANCEL, () => { });
                }
                else
                {
                    config.SetCancel(Constants.BUTTON_CANCEL, () => { });
                }

                UserDialogs.Instance.ActionSheet(config);
            }
        }

        /// <summary>
        /// Called from the action sheet in SavePicks, capturing the game that was tapped. The order
        /// is: sign in, then check the upgrade, then save. Any failed step ends the call silently.
        /// </summary>
        private async void AddToHistory(MobileServiceAuthenticationProvider provider, GameResult game)
        {
            if (!Settings.DialogSaveHistoryDisplayed)
            {
                Settings.DialogSaveHistoryDisplayed = true;
            }

            var authenticated = await PageModel.RequestAuthorization(provider);
            if (authenticated)
            {
                var isUpgraded = await this.CheckUpgrade();
                if (isUpgraded)
                {
                    await PageModel.AddToHistoryAsync(game);
                }
            }
        }

        /// <summary>
        /// The signed-in path skips the provider sheet and only checks the upgrade before saving.
        /// Otherwise the sheet defers to AddToHistory with the chosen provider.
        /// </summary>
        private async void SavePicks(GameResult game)
        {
            if (App.AuthenticatedUser != null)
            {
                var isUpgraded = await this.CheckUpgrade();
                if (isUpgraded)
                {
                    await PageModel.AddToHistoryAsync(game);
                }
            }
            else
            {
                var config = new ActionSheetConfig().SetTitle(Constants.AuthenticationTitle);

                config.Add(Constants.Facebook, () => AddToHistory(MobileServiceAuthenticationProvider.Facebook, game));
                config.Add(Constants.Google, () => AddToHistory(MobileServiceAuthenticationProvider.Google, game));
                config.Add(Constants.Twitter, () => AddToHistory(MobileServiceAuthenticationProvider.Twitter, game));

                if (Device.OS == TargetPlatform.WinPhone)
                {
                    config.Add(Constants.BUTTON_CANCEL, () => { });
                }
                else
                {
                    config.SetCancel(Constants.BUTTON_CANCEL, () => { });
                }

                UserDialogs.Instance.ActionSheet(config);
            }
        }

        /// <summary>
        /// Returns true only when the app is already upgraded. When payments are unavailable, it
        /// shows an alert and returns false. Otherwise it offers the upgrade and returns false even
        /// if the user accepts, so the caller does not save on that attempt and the user has to
        /// save again after upgrading.
        /// </summary>
        private async Task<bool> CheckUpgrade()
        {
            IAppUpgrade upgrade = Resolver.Resolve<IAppUpgrade>();

            if (upgrade.IsUpgraded())
            {
                // no need to build the UI if already upgraded
                return true;
            }

            if(!upgrade.CanMakePayments())
            {
                await UserDialogs.Instance.AlertAsync(Constants.UPGRADE_APP_NO_PAYMENTS, Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
                return false;
            }
            else
            {
                bool rtn = await UserDialogs.Instance.ConfirmAsync(Constants.UPGRADE_APP_MESSAGE, Constants.UPGRADE_APP_TITLE, Constants.BUTTON_UPGRADE, Constants.BUTTON_MAYBE_LATER);
                if (rtn)
                {
                    upgrade.Upgrade();
                }

                return false;
            }
        }
    }
}
