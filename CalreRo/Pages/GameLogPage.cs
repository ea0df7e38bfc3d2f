using System;
using Xamarin.Forms;
using CalreRo.PageModel;
using CalreRo.Common;
using CalreRo.Model.Azure;
using CalreRo.Model;

namespace CalreRo.Pages
{
    public partial class GameLogPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The page subscribes before loading so busy updates raised during Init reach it.
            PageModel.OnBusyUpdate += OnBusyUpdate;
            await PageModel.Init();
            // Layout must run after Init, because it picks the list or the empty label from
            // History.Count.
            Layout ();
        }

        protected override void OnDisappearing()
        {
            // This pairs with the subscription in OnAppearing so repeated appearances do not stack
            // handlers.
            PageModel.OnBusyUpdate -= OnBusyUpdate;
            base.OnDisappearing();
        }

        void OnBusyUpdate(bool busy)
        {
            // Mirrors the page model's flag onto ContentPage.IsBusy, which drives the platform
            // activity indicator.
            IsBusy = busy;
        }

        GameLogPageModel PageModel;

        public GameLogPage(GameResult game)
        {
            BackgroundColor = Color.White;

            // The page model is set before InitializeComponent, because the BindingContextChanged
            // handlers read PageModel and may fire while the XAML loads.
            PageModel = new GameLogPageModel(game);
            BindingContext = PageModel;

            InitializeComponent();
        }

        void Layout()
        {
            // With no entries, the whole page Content is replaced by a centered label, so the XAML
            // list and header are no longer shown.
            if (PageModel.History.Count == 0)
            {
                // Display a No games label centered 
                // Do not display the ListView
                var noGamesLabel = new Label() { Text = "No history found." };
                noGamesLabel.HorizontalOptions = LayoutOptions.Center;
                noGamesLabel.VerticalOptions = LayoutOptions.Center;
                // Windows and Windows Phone use Constants.TextColor; the other platforms use
                // DarkTextColor.
                noGamesLabel.TextColor = Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows ? Constants.TextColor : Constants.DarkTextColor;
                Content = noGamesLabel;
            } else {
                // The list is made visible only once entries exist.
                ResultsListView.IsVisible = true;
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with a null item; this return
            // ends that second call.
            if (e.SelectedItem == null)
                return;

            // Deselect the item.
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Called when GameHeaderCell.BindingContext changes.
        /// </summary>
        /// <param name="sender">Sender, should be a GameHeaderCell.</param>
        /// <param name="e">Event args, not really used.</param>
        void OnHeaderBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;

            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span()
            {
                Text = PageModel.GameResult.GameName,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            });

            // Have to craft the line-height manually.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                // Only Windows Phone gets a second line: an explicit newline, then a medium "Game
                // Log" span. Other platforms show the game name alone.
                formattedString.Spans.Add(new Span()
                {
                    Text = Environment.NewLine
                });
                formattedString.Spans.Add(new Span()
                {
                    Text = "Game Log",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                });
            }

            label.FormattedText = formattedString;
        }

        /// <summary>
        /// Called when the ColoredCell BindingContext changes.
        /// Used to make sure the color of the cell matches the background
        /// gradient image provided.
        /// </summary>
        /// <param name="sender">Sender, should be a ColoredCell.</param>
        /// <param name="e">Event args.</param>
        void OnColoredCellBindingContextChanged(object sender, EventArgs e)
        {
            var cell = (ContentView)sender;

            // Each cell takes the game's color so it matches the page's game theme.
            cell.BackgroundColor = PageModel.GameResult.GameColor;
        }

        /// <summary>
        /// Update the game details label.
        /// This gets called when the BindingContext changes.
        /// </summary>
        void OnGameDetailsBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            GameLog gameLog = (GameLog)label.BindingContext;

            // When the context is null, the label is left as it was.
            if (gameLog == null)
            {
                return;
            }

            label.FormattedText = GameCellBuilder.BuildGameCell(gameLog.Numbers);
        }

        /// <summary>
        /// Update the draw date label.
        /// This gets called when the BindingContext changes.
        /// </summary>
        void OnDateBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label)sender;
            GameLog gameLog = (GameLog)label.BindingContext;

            if (gameLog == null)
            {
                return;
            }

            var formattedString = new FormattedString();
            // Three lines follow: the abbreviated weekday (small), the month and day (large), and
            // the four-digit year (small). Names come from the current culture.
            formattedString.Spans.Add(new Span()
            {
                Text = String.Format("{0:ddd}", gameLog.DrawingDate),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            });

            // Ignore the font sizes as Windows and Windows Phone seems to misbehave
            formattedString.Spans.Add(new Span()
            {
                Text = Environment.NewLine,
            });

            formattedString.Spans.Add(new Span()
            {
                Text = String.Format("{0:MMM d}", gameLog.DrawingDate),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            });

            // Ignore the font sizes as Windows and Windows Phone seems to misbehave
            formattedString.Spans.Add(new Span()
            {
                Text = Environment.NewLine,
            });

            formattedString.Spans.Add(new Span()
            {
                Text = String.Format("{0:yyyy}", gameLog.DrawingDate),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            });

            label.FormattedText = formattedString;
        }
    }
}
