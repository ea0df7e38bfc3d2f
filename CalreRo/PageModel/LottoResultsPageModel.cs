/*
 * Keeps the list of games for the region saved in Settings. Setup looks that region up in the
 * loaded countries and wraps each game in a GameResult. Refresh asks XmlLoader to load the feed
 * again, and when OnReady fires, OnFeedReady drops its handler, clears the busy flag and calls
 * Setup. Each property setter raises PropertyChanged only when the value changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CalreRo.Common;
using CalreRo.Model;
using Xamarin.Forms;

namespace CalreRo.PageModel
{
    public class LottoResultsPageModel : BasePageModel, INotifyPropertyChanged
    {
        private GameLocale gameLocale;
        private ObservableCollection<GameResult> results;
        private bool viewIsBusy;
        private string winPhoneHeaderText;

        public LottoResultsPageModel()
        {
            Results = new ObservableCollection<GameResult>();
            RefreshCommand = new Command(Refresh);
        }

        /// <summary>
        /// The region shown, set by Setup from the one saved in Settings.
        /// </summary>
        public GameLocale GameLocale
        {
            get { return gameLocale; }
            private set
            {
                // An equal value returns here, so bound views are not told of a change that did
                // not happen.
                if (gameLocale == value)
                    return;

                gameLocale = value;
                OnPropertyChanged("GameLocale");
            }
        }

        public ObservableCollection<GameResult> Results
        {
            get { return results; }
            private set
            {
                if (results == value)
                    return;

                results = value;
                OnPropertyChanged("Results");
            }
        }

        /// <summary>
        /// True when the region saved in Settings is not the one shown.
        /// </summary>
        public bool IsModified
        {
            get
            {
                // A null locale, as before Setup or when no saved region matches, counts as
                // modified.
                return GameLocale == null ||
                    GameLocale.Country != Settings.SelectedGameCountry ||
                    GameLocale.StateId != Settings.SelectedGameState;
            }
        }

        public string WinPhoneHeaderText
        {
            get { return winPhoneHeaderText; }
            set
            {
                if (winPhoneHeaderText == value)
                    return;

                winPhoneHeaderText = value;
                OnPropertyChanged("WinPhoneHeaderText");
            }
        }

        public bool ViewIsBusy
        {
            get { return viewIsBusy; }
            set
            {
                if (viewIsBusy == value)
                    return;

                viewIsBusy = value;
                OnPropertyChanged("ViewIsBusy");
            }
        }

        /// <summary>
        /// Pull to refresh: loads the feed again and rebuilds Results when it is ready.
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// Shows the saved region's games, each with its color by position.
        /// </summary>
        public void Setup()
        {
            // Countries are flattened to their locales, and FirstOrDefault leaves GameLocale null
            // when the saved country or state is not found.
            GameLocale = XmlHelper.Instance.Countries
                .Where(c => c.Country == Settings.SelectedGameCountry)
                .SelectMany(c => c.GameLocales)
                .FirstOrDefault(l => l.StateId == Settings.SelectedGameState);

            // The index picks the color: with four colors, the sixth game (i = 5) takes color 5 %
            // 4 = 1.
            var games = GameLocale == null ? Enumerable.Empty<GameResult>() : GameLocale.Games.Select((game, i) => new GameResult(game, GameLocale, i));
            // A new collection is assigned rather than clearing the old one, so the Results setter
            // raises its change event; with no locale the list is empty.
            Results = new ObservableCollection<GameResult>(games);
        }

        private void Refresh()
        {
            ViewIsBusy = true;
            // Removing first keeps repeated pulls from subscribing the handler twice, and removing
            // one that is not subscribed does nothing.
            XmlLoader.Instance.OnReady -= OnFeedReady;
            XmlLoader.Instance.OnReady += OnFeedReady;
            XmlLoader.Instance.InitializeAsync();
        }

        private void OnFeedReady()
        {
            // Unsubscribing here keeps later loads started elsewhere from rebuilding this list.
            XmlLoader.Instance.OnReady -= OnFeedReady;
            ViewIsBusy = false;
            Setup();
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // causing a null reference.
            var changed = PropertyChanged;
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
