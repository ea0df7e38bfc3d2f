/*
 * Shows the user's alerts from an AlertsListPageModel that the page creates and binds. Each
 * appearance subscribes to the model's busy updates, reloads alerts through Init, then shows
 * either the list or an empty-state label, plus a one-time hint on how to delete. Disappearing
 * unsubscribes, which keeps one subscription per visible period.
 */
using System;

using Acr.UserDialogs;

using CalreRo.Common;
using CalreRo.Model.Azure;
using CalreRo.PageModel;

using Xamarin.Forms;

namespace CalreRo.Pages
{
    public partial class AlertsListPage : ContentPage
    {
        private readonly AlertsListPageModel PageModel;

        public AlertsListPage()
        {
            PageModel = new AlertsListPageModel();
            BindingContext = PageModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed before Init, so busy changes raised while loading drive the page's IsBusy
            // indicator.
            PageModel.OnBusyUpdate += OnBusyUpdate;

            await PageModel.Init();
            Layout();

            if (!Settings.DialogUserAlertInfoDisplayed)
            {
                // The flag is set before the dialog is awaited, so reappearing while the dialog is
                // still open cannot show the hint again.
                Settings.DialogUserAlertInfoDisplayed = true;
                await UserDialogs.Instance.AlertAsync(string.Format("You can {0} to delete alerts.", Device.OS == TargetPlatform.Android ? "left-swipe" : "long-press"), Constants.InfoDialogTitle, Constants.BUTTON_OKAY);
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

        void Layout()
        {
            if (PageModel.Alerts.Count == 0)
            {
                // If there are no alerts then show a message and nothing else
                Label noGames = new Label()
                {
                    Text = "No alerts found.",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Device.OS == TargetPlatform.iOS ? Constants.TextColor : Constants.DarkTextColor)
                };

                // Replacing Content takes the XAML-defined list off screen for this page instance.
                Content = noGames;
                return;
            }

            ResultsListView.IsVisible = true;
        }

        async void OnDeleteClicked(object sender, EventArgs e)
        {
            // Deleting through the menu shows the user already knows the gesture, so the hint is
            // suppressed from then on.
            if (!Settings.DialogUserAlertInfoDisplayed)
                Settings.DialogUserAlertInfoDisplayed = true;

            var mi = ((MenuItem)sender);
            // A null binding context means no alert is attached to this menu item, so nothing is
            // deleted.
            if (mi.BindingContext == null)
                return;

            var userAlert = ((UserAlert)mi.BindingContext);
            if (userAlert == null)
                return;

            await PageModel.DeleteAlertAsync(userAlert);
            // Reloaded and laid out again after each delete so that the alert leaves the list and
            // removing the last one switches the page to the empty notice.
            await PageModel.Init();
            Layout();
        }
    }
}
