// Stand-in for the app's mobile backend (a server we can't have): its sample data shipped beside the binaries
// (Backend/lotteries.xml, the results feed, and Backend/past_draws.json, the recorded past draws).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MobileServices.Backend
{
    /// <summary>One recorded past draw of a game.</summary>
    internal sealed class PastDraw
    {
        public string Id { get; set; }
        public string GameId { get; set; }
        public string GameName { get; set; }
        public DateTime DrawingDate { get; set; }
        public string Numbers { get; set; }
    }

    /// <summary>The backend's sample data, read from the Backend folder beside the binaries.</summary>
    internal static class SampleData
    {
        /// <summary>The folder the sample data is copied to.</summary>
        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Backend"); }
        }

        /// <summary>The results feed.</summary>
        public static string FeedFile
        {
            get { return Path.Combine(Folder, "lotteries.xml"); }
        }

        /// <summary>Every recorded past draw.</summary>
        public static List<PastDraw> PastDraws()
        {
            var draws = (JArray)MobileBackend.ParseJson(File.ReadAllText(Path.Combine(Folder, "past_draws.json")));
            return draws.Select(d => new PastDraw
            {
                Id = (string)d["id"],
                GameId = (string)d["gameId"],
                GameName = (string)d["gameName"],
                DrawingDate = DateTime.Parse((string)d["drawingDate"], System.Globalization.CultureInfo.InvariantCulture),
                Numbers = (string)d["numbers"]
            }).ToList();
        }
    }
}
