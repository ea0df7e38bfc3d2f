using CalreRo.Common;
using CalreRo.Interfaces;
using CalreRo.Model;
using CalreRo.Model.Azure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRo.PageModel
{
    public class GameLogPageModel : BasePageModel
    {
        public GameLogPageModel(GameResult game)
        {
            GameResult = game;

            History = new ObservableCollection<GameLog>();
        }

        public ObservableCollection<GameLog> History { get; private set; }

        public GameResult GameResult { get; private set; }

        /// <summary>
        /// History is not cleared first, so each call appends the fetched entries to any already
        /// held.
        /// </summary>
        public async Task Init()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // A signed-in user's token travels in the X-ZUMO-AUTH header that Azure Mobile Apps
            // reads for the session; signed out, the log is asked for without it.
            if (App.AuthenticatedUser != null)
            {
                headers.Add("X-ZUMO-AUTH", App.AuthenticatedUser.MobileServiceAuthenticationToken);
            }
            List<GameLog> results = await DependencyService.Get<IGameLogService>().GetGameLogHistoryAsync(GameResult.GameId, GameResult.GameCountry, headers);
            foreach (GameLog log in results)
            {
                History.Add(log);
            }
        }
    }
}
