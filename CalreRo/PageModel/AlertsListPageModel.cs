/*
 * Loads alerts from the Azure alerts service, fills in each alert's game name and state from the
 * game list held by XmlHelper, and exposes the alerts grouped by state for a list view. Alerts
 * starts empty and gets content only after Init is awaited; Init replaces the whole collection and
 * raises PropertyChanged so a bound view picks up the new one. DeleteAlertAsync deletes through
 * the service table and leaves Alerts unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CalreRo.Common;
using CalreRo.Model;
using CalreRo.Model.Azure;

namespace CalreRo.PageModel
{
    public class AlertsListPageModel 
        : BasePageModel, INotifyPropertyChanged
    {
        public AlertsListPageModel()
        {
            Alerts = new ObservableCollection<ListViewGrouping<string, UserAlert>>();
        }

        ObservableCollection<ListViewGrouping<string, UserAlert>> innerAlerts;

        public ObservableCollection<ListViewGrouping<string, UserAlert>> Alerts
        {
            get
            {
                return innerAlerts;
            }
            private set
            {
                // Raises the change notice only when a different collection is assigned, so
                // reassigning the same instance does not trigger a rebind.
                if (innerAlerts != value)
                {
                    innerAlerts = value;
                    this.OnPropertyChanged("Alerts");
                }
            }
        }

        public async Task Init()
        {
            var alerts = await (await GetService())
                .AlertsService
                .GetAlerts();

            PopulateGameLocale(alerts);

            // Sorting before grouping keeps groups in state-name order and alerts in game-name
            // order within each group, since grouping keeps the order in which keys first appear;
            // alerts in states B then A yield group A first.
            var groupd = (from item in alerts
                                          orderby item.StateName, item.GameName
                                          group item by item.StateName into itemGroup
                                          select new ListViewGrouping<string, UserAlert>(itemGroup.Key, itemGroup));

            Alerts = new ObservableCollection<ListViewGrouping<string, UserAlert>>(
                groupd);
        }
        static void PopulateGameLocale(List<UserAlert> alerts)
        {
            // A null list leaves nothing to fill in.
            if (alerts == null) return;

            var flattenedGames = from country in XmlHelper.Instance.Countries
                                 from locale in country.GameLocales
                                 from game in locale.Games
                                 select new FlattenedGame
                                 {
                                     GameId = game.GameId,
                                     GameName = game.GameName,
                                     StateName = locale.StateName
                                 };
            // Materialised once so the per-alert Count and FirstOrDefault scans below do not rerun
            // the nested query each time.
            var cachedGame = flattenedGames.ToList();

            foreach (var alert in alerts)
            {
                // A game id listed under more than one locale counts above 1 and is labelled
                // Multi-State; an id not found keeps the received state name and gets an empty
                // game name.
                int gamesCount = cachedGame.Count(g => g.GameId == alert.GameId);
                var game = cachedGame.FirstOrDefault(g => g.GameId == alert.GameId);
                if (gamesCount > 1)
                {
                    //Possible multi-state game
                    alert.StateName = "Multi-State";
                }
                else if (game != null)
                {
                    //Override the alert state name, since it's possible it either wasn't sent with the data, or was wrong
                    alert.StateName = game.StateName;
                }
                alert.GameName = game == null ? string.Empty : game.GameName;
            }
        }

        static Task<AzureServices> GetService()
        {
            // Wraps the singleton in a completed task so callers await it the same way as an
            // asynchronous lookup.
            return Task.FromResult(AzureServices.Instance);
        }

        public async Task DeleteAlertAsync(UserAlert alert)
        {
            var table = (await GetService()).AlertsService.Table;
            await table.DeleteAsync(alert);
        }

        #region INotifyPropertyChanged implementation

        [field:NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;


        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var changed = PropertyChanged;
            if(changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
