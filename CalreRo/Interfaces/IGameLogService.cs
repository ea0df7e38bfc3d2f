using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRo.Model.Azure;

namespace CalreRo.Interfaces
{
    public interface IGameLogService
    {
        /// <summary>
        /// The game's past draws, with the given request headers sent to the backend.
        /// </summary>
        Task<List<GameLog>> GetGameLogHistoryAsync(string gameId, string country, Dictionary<string, string> headers);
    }
}
