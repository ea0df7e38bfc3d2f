/*
 * Fetches a game's draw history from the backend's game_log API as JSON and turns it into GameLog
 * objects.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRo.Interfaces;
using CalreRo.Model.Azure;
using Newtonsoft.Json;

namespace CalreRo.Shared
{
    /// <summary>
    /// Asks the backend's game-log API for a game's past draws.
    /// </summary>
    public class GameLogService : IGameLogService
    {
        public async Task<List<GameLog>> GetGameLogHistoryAsync(string gameId, string country, Dictionary<string, string> headers)
        {
            // These are sent with the GET as query-string parameters, since the call has no body.
            var parameters = new Dictionary<string, string>
            {
                { "gameId", gameId },
                { "country", country }
            };

            // The caller's headers go to the backend unchanged.
            var response = await App.MobileService.InvokeApiAsync("game_log", null, HttpMethod.Get, headers, parameters);
            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<GameLog>>(json);
        }
    }
}
