/*
 * Shows the play log of one game result in a list, with a centered message when it has no entries.
 * The constructor builds a PlayLogPageModel from the game and makes it the binding context. Each
 * time the page appears, it listens for busy changes, awaits Init, and then calls Layout. The XAML
 * cells call the BindingContextChanged handlers to format the header, dates, colors and picks as
 * they bind. The delete menu item confirms with the user, removes the entry through the page model
 * and runs Layout again.
 */
using System;
using Xamarin.Forms;
using CalreRo.Model;
using CalreRo.Common;
using Acr.UserDialogs;
using CalreRo.PageModel;
using CalreRo.Model.Azure;

namespace CalreRo.Pages
{
    public partial class PlayLogPage : ContentPage
    {
        /// <summary>
        /// Every handler below reads History and GameResult from this model.
        /// </summary>
        PlayLogPageModel PageModel;
        public PlayLogPage(GameResult game)
        {
            // The context is set before InitializeComponent, so the XAML elements pick it up as
            // they are created.
            PageModel = new PlayLogPageModel(game);
            BindingContext = PageModel;

            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Removed again in OnDisappearing, so repeated visits do not stack handlers, and the
            // page busy indicator follows the model only while it is shown.
            PageModel.OnBusyUpdate += OnBusyUpdate;
            await PageModel.Init();

            // Layout reads History, so it must wait until Init has finished.
            Layout();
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
            // With no entries, the message label replaces the whole page content, not just the
            // list.
            if (PageModel.History.Count == 0)
            {
                var messageLabel = new Label
                {
                    Text = "No history found.",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Device.OS == TargetPlatform.WinPhone ? Constants.TextColor : Constants.DarkTextColor
                };

                Content = messageLabel;
            }
            else
            {
                ResultsListView.IsVisible = true;
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises this event again with null, and this check ends that
            // second call, so rows act as plain taps.
            if (e.SelectedItem == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }

        void OnHeaderBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;

            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = PageModel.GameResult.GameName, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
            // The game name is always shown; only on Windows Phone is a second line reading Play
            // Log added under it.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                formattedString.Spans.Add(new Span { Text = Environment.NewLine });
                formattedString.Spans.Add(new Span { Text = "Play Log", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            }

            label.FormattedText = formattedString;
        }

        void OnColoredCellBindingContextChanged(object sender, EventArgs e)
        {
            var view = (ContentView)sender;
            view.BackgroundColor = PageModel.GameResult.GameColor;
        }

        void OnDateBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            var history = (UserHistory)label.BindingContext;

            // The binding context can be cleared, so a null entry is skipped.
            if (history == null)
            {
                return;
            }

            var formattedString = new FormattedString();
            // Builds three lines: the weekday abbreviation small, the month and day large, and the
            // year small.
            formattedString.Spans.Add(new Span { Text = String.Format("{0:ddd}", history.GameDate), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            formattedString.Spans.Add(new Span { Text = Environment.NewLine });
            formattedString.Spans.Add(new Span { Text = String.Format("{0:MMM d}", history.GameDate), FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
            formattedString.Spans.Add(new Span { Text = Environment.NewLine });
            formattedString.Spans.Add(new Span { Text = String.Format("{0:yyyy}", history.GameDate), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            label.FormattedText = formattedString;
        }

        void OnGameDetailsBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            var history = (UserHistory)label.BindingContext;

            if (history == null)
            {
                return;
            }

            label.FormattedText = GameCellBuilder.BuildGameCell(history.Picks);
        }

        async void OnDeleteHistoryClicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            // A menu item with no bound entry does nothing.
            if (menuItem.BindingContext == null)
            {
                return;
            }

            var history = (UserHistory)menuItem.BindingContext;
            if (history == null)
            {
                return;
            }

            var result = await UserDialogs.Instance.ConfirmAsync("Do you want to delete this item?", "Confirm Delete", "Yes", "No");
            // Deletion runs only when the user taps Yes. Layout then runs again, so removing the
            // last entry shows the empty message.
            if (result)
            {
                await PageModel.DeleteHistory(history);

                Layout();
            }
        }
    }
}
