/*
 * Backs a play-log page with one GameResult and an observable list of the current user's
 * UserHistory rows from an Azure Mobile Services table. Init must be awaited after construction to
 * fill History, and DeleteHistory drops a row from both the list and the table. Setters notify
 * only when the reference changes.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CalreRo.Model;
using CalreRo.Model.Azure;
using System;
using System.Collections.Generic;

namespace CalreRo.PageModel
{
    public class PlayLogPageModel : BasePageModel, INotifyPropertyChanged
    {
        public PlayLogPageModel(GameResult game)
        {
            GameResult = game;
            History = new ObservableCollection<UserHistory>();
        }

        private readonly IMobileServiceTable<UserHistory> table = App.MobileService.GetTable<UserHistory>();

        private ObservableCollection<UserHistory> history;
        public ObservableCollection<UserHistory> History
        {
            get { return this.history; }
            private set
            {
                if (this.history == value)
                {
                    return;
                }

                this.history = value;
                this.OnPropertyChanged("History");
            }
        }

        private GameResult game;
        public GameResult GameResult
        {
            get { return this.game; }
            set
            {
                if (this.game == value)
                {
                    return;
                }

                this.game = value;
                this.OnPropertyChanged("GameResult");
            }
        }

        public async Task Init()
        {
            // Cutoff is UTC plus 8 hours minus 30 minutes, so 12:00 UTC gives 19:30, and only rows
            // dated at or before it load.
            var dt = DateTime.UtcNow.AddHours(8).AddMinutes(-30);

            var historyList = await this.table.Where(userhistory =>
                        userhistory.ProviderId == UserState.UserId &&
                        userhistory.GameDate <= dt)
                .ToListAsync();

            // Rows are appended to the existing collection, so History keeps its instance and
            // repeated calls append again.
            foreach (var history in historyList)
            {
                this.History.Add(history);
            }
        }

        public async Task DeleteHistory(UserHistory history)
		{
			// The local removal happens before the server delete, so if DeleteAsync throws the row
			// stays gone from History.
			this.History.Remove(history);

            await this.table.DeleteAsync(history);
		}

		#region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
