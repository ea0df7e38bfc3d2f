// Stand-in for the app's mobile backend (a server we can't have): its custom APIs XmlEndpoint, number_combinations
// and game_log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace MobileServices.Backend
{
    /// <summary>The custom APIs (api/NAME).</summary>
    internal static class LotteryApis
    {
        /// <summary>The most picks one call may ask for.</summary>
        const int MaxTimesPlayed = 1000;

        /// <summary>Answers api/NAME with the query string's parameters.</summary>
        public static HttpResponseMessage Handle(string name, HttpMethod method, IDictionary<string, string> parameters)
        {
            switch (name)
            {
                case "XmlEndpoint":
                    return method == HttpMethod.Get ? XmlEndpoint() : NotAllowed();
                case "number_combinations":
                    return method == HttpMethod.Post ? NumberCombinations(parameters) : NotAllowed();
                case "game_log":
                    return method == HttpMethod.Get ? GameLog(parameters) : NotAllowed();
                default:
                    return MobileBackend.Error(HttpStatusCode.NotFound, "The API does not exist.");
            }
        }

        /// <summary>{"url": the address of the results feed on its web server}.</summary>
        static HttpResponseMessage XmlEndpoint()
        {
            return MobileBackend.Json(HttpStatusCode.OK, new JObject { ["url"] = FeedServer.Url });
        }

        /// <summary>
        /// times_played picks in the shape of numbers, each an array of {"BallType", "Pick"}; the range of each
        /// ball kind and (with probability_mode True) the weights come from the game's past draws.
        /// </summary>
        static HttpResponseMessage NumberCombinations(IDictionary<string, string> parameters)
        {
            var shape = DrawShape.Parse(Parameter(parameters, "numbers"));
            if (shape == null)
            {
                return MobileBackend.Error(HttpStatusCode.BadRequest, "numbers must read like 01-02-05-41-44, Mega Ball: 25.");
            }
            double played;
            var playedText = Parameter(parameters, "times_played").Trim().Replace(',', '.');
            if (!double.TryParse(playedText, NumberStyles.Float, CultureInfo.InvariantCulture, out played)
                || double.IsNaN(played) || played < 0 || played > MaxTimesPlayed)
            {
                return MobileBackend.Error(HttpStatusCode.BadRequest, "times_played must be a number from 0 to " + MaxTimesPlayed + ".");
            }
            bool weighted;
            bool.TryParse(Parameter(parameters, "probability_mode").Trim(), out weighted);

            var gameName = Parameter(parameters, "game_name").Trim();
            var draws = SampleData.PastDraws()
                .Where(d => string.Equals(d.GameName, gameName, StringComparison.OrdinalIgnoreCase))
                .Select(d => DrawShape.Parse(d.Numbers))
                .Where(d => d != null)
                .ToList();

            var kinds = shape.Kinds.Select(kind =>
            {
                var drawn = draws.SelectMany(d => d.Of(kind.Key)).ToList();
                var max = new[] { kind.Value.Count, kind.Value.Max(), drawn.DefaultIfEmpty(0).Max() }.Max();
                var weights = new double[max + 1];
                for (var n = 1; n <= max; n++)
                {
                    weights[n] = !weighted || draws.Count == 0 ? 1 : drawn.Count(d => d == n);
                }
                return new { Name = kind.Key, Count = kind.Value.Count, Weights = weights };
            }).ToList();

            var picks = new JArray();
            for (var i = 0; i < (int)Math.Truncate(played); i++)
            {
                var pick = new JArray();
                foreach (var kind in kinds)
                {
                    foreach (var n in Choose(kind.Weights, kind.Count).OrderBy(n => n))
                    {
                        pick.Add(new JObject { ["BallType"] = kind.Name, ["Pick"] = n.ToString(CultureInfo.InvariantCulture) });
                    }
                }
                picks.Add(pick);
            }
            return MobileBackend.Json(HttpStatusCode.OK, picks);
        }

        /// <summary>
        /// Draws count distinct numbers from 1..weights.Length-1, each by its weight; once the weighted ones
        /// run out the rest are drawn evenly.
        /// </summary>
        static List<int> Choose(double[] weights, int count)
        {
            var left = Enumerable.Range(1, weights.Length - 1).ToList();
            var chosen = new List<int>();
            while (chosen.Count < count && left.Count > 0)
            {
                var total = left.Sum(n => weights[n]);
                var index = 0;
                if (total > 0)
                {
                    var at = Random.Shared.NextDouble() * total;
                    while (index < left.Count - 1 && (at -= weights[left[index]]) >= 0)
                    {
                        index++;
                    }
                    while (weights[left[index]] <= 0)
                    {
                        index--;
                    }
                }
                else
                {
                    index = Random.Shared.Next(left.Count);
                }
                chosen.Add(left[index]);
                left.RemoveAt(index);
            }
            return chosen;
        }

        /// <summary>The game's recorded past draws, newest first: [{"id", "gameId", "drawingDate", "numbers"}].</summary>
        static HttpResponseMessage GameLog(IDictionary<string, string> parameters)
        {
            // Game ids are unique across the feed's countries, so the country parameter narrows nothing here.
            var gameId = Parameter(parameters, "gameId").Trim();
            if (gameId.Length == 0)
            {
                return MobileBackend.Error(HttpStatusCode.BadRequest, "gameId is required.");
            }
            var log = SampleData.PastDraws()
                .Where(d => d.GameId == gameId)
                .OrderByDescending(d => d.DrawingDate)
                .Select(d => new JObject
                {
                    ["id"] = d.Id,
                    ["gameId"] = d.GameId,
                    ["drawingDate"] = d.DrawingDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                    ["numbers"] = d.Numbers
                });
            return MobileBackend.Json(HttpStatusCode.OK, new JArray(log));
        }

        /// <summary>A parameter's value, or "" when it was not sent.</summary>
        static string Parameter(IDictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        /// <summary>The answer to a method the API doesn't take.</summary>
        static HttpResponseMessage NotAllowed()
        {
            return MobileBackend.Error(HttpStatusCode.MethodNotAllowed, "The method is not allowed for this API.");
        }
    }
}
