/*
 * Keeps one shared copy of a lottery XML document read from local storage, along with the country,
 * state and game list built from it. InitializeAsync loads the file when asked to refresh or when
 * no document is held yet. It rebuilds Countries only when LoadDocumentAsync reports a newly
 * parsed document. An MD5 checksum of the file text, kept in Settings, lets a reload skip an
 * unchanged file while a document is already held. UserSelectedValidGameId checks the country and
 * state saved in Settings against Countries, so it returns false until a load has filled the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CalreRo.Interfaces;
using CalreRo.Model;
using PCLStorage;
using Xamarin.Forms;

namespace CalreRo.Common
{
    public class XmlHelper
    {
        /// <summary>
        /// Created on the first read of Instance; the getter takes no lock.
        /// </summary>
        private static XmlHelper instance;

        private XmlHelper()
        {
            // Starts empty so UserSelectedValidGameId can be called before any load and simply
            // return false.
            Countries = new List<GameCountry>();
        }

        public static XmlHelper Instance
        {
            get { return instance ?? (instance = new XmlHelper()); }
        }

        public XDocument Document { get; private set; }
        public List<GameCountry> Countries { get; private set; }

        /// <summary>
        /// Passing refreshing forces a reread even when a document is held. CreateGames runs only
        /// for a newly parsed document, so an unchanged checksum leaves Countries as it was.
        /// </summary>
        public async Task InitializeAsync(bool refreshing = false)
        {
            if (refreshing || Document == null)
            {
                var loaded = await LoadDocumentAsync();

                if (loaded)
                {
                    if (Document != null)
                    {
                        CreateGames();
                    }
                }
            }
        }
        
        public bool UserSelectedValidGameId()
        {
            var countryName = Settings.SelectedGameCountry;
            var stateId = Settings.SelectedGameState;

            if (string.IsNullOrEmpty(countryName) || string.IsNullOrEmpty(stateId))
            {
                return false;
            }

            // Matching ignores case by upper-casing both sides; the first matching country is
            // used.
            var country = Countries.FirstOrDefault(c => c.Country.ToUpper().Equals(countryName.ToUpper()));
            if (country == null)
            {
                return false;
            }

            var locale = country.GameLocales.FirstOrDefault(g => g.StateId.ToUpper().Equals(stateId.ToUpper()));
            return locale != null;
        }

        /// <summary>
        /// Returns true only when a document was parsed and stored in Document. It returns false
        /// when the folder is missing, when a document is held and the checksum matches, or when
        /// any step throws, since every exception is caught here.
        /// </summary>
        private async Task<bool> LoadDocumentAsync()
        {
            bool loaded = false;

            try
            {
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                var existResult = await rootFolder.CheckExistsAsync(Constants.XML_DOCUMENT_FOLDER);

                if (existResult == ExistenceCheckResult.NotFound)
                {
                    // Clearing Document means the next InitializeAsync call retries the load even
                    // without refreshing.
                    Document = null;
                    return false;
                }

                var folder = await rootFolder.GetFolderAsync(Constants.XML_DOCUMENT_FOLDER);
                var file = await folder.GetFileAsync(Constants.XML_DOCUMENT_LOTTERIES);

                var data = await file.ReadAllTextAsync();
                
                // Only update if the xml file has changed
                var crypto = DependencyService.Get<ICryptoUtils>();
                var md5Sum = crypto.GetMd5Sum(data);

                if (Document != null)
                {
                    // The checksum is compared only when a document is already held. On a first
                    // load, for example after an app restart, the file is parsed even if its
                    // checksum equals the stored one.
                    if (md5Sum.Equals(Settings.XmlChecksum))
                    {
                        return false;
                    }
                }

                Settings.XmlChecksum = md5Sum;

                var document = XDocument.Parse(data);

                if (document != null)
                {
                    Document = document;
                    loaded = true;
                }
            }
            catch (Exception)
            {

            }

            return loaded;
        }

        private void CreateGames()
        {
            if (Document == null)
            {
                return;
            }
            
            // Deferred query: every enumeration, including the grouping below and each per-country
            // Where, builds fresh GameLocale objects from Document. A missing attribute or element
            // becomes null through the string cast, except Jackpot, which falls back to an empty
            // string.
            var gameLocales = Document.Descendants("StateProv")
                .Select(stateProv => new GameLocale
                {
                    Country = (string)stateProv.Attribute("country"),
                    StateName = (string)stateProv.Attribute("stateprov_name"),
                    StateId = (string)stateProv.Attribute("stateprov_id"),
                    Games = stateProv.Descendants("game").Select(game => new Game
                    {
                        GameId = (string)game.Attribute("game_id"),
                        GameName = (string)game.Attribute("game_name"),
                        LastDrawDate = (string)game.Element("lastdraw_date"),
                        LastNumbers = (string)game.Element("lastdraw_numbers"),
                        Jackpot = (string)game.Element("jackpot") ?? string.Empty,
                        NextDrawDate = (string)game.Element("nextdraw_date")
                    }).ToList()
                });

            // Groups the locales by country and keeps the first locale of each group as its
            // representative.
            var countries =
                (from item in gameLocales
                    group item by item.Country
                    into gLocale
                    select gLocale.First()).ToList();

            // Built apart and swapped in whole, so a load running at the same time (the start page's
            // and the download's) never adds to the list that the other one fills.
            var created = new List<GameCountry>();

            foreach (var item in countries)
            {
                // Only the representative locale's games are checked here. A country whose first
                // StateProv has no games is skipped even if later ones have games.
                if (string.IsNullOrEmpty(item.Country) ||
                    !item.Games.Any())
                {
                    continue;
                }

                var gCountry = new GameCountry
                {
                    Country = item.Country
                };
                // Collects every locale of this country, not just the representative one.
                gCountry.GameLocales = gameLocales.Where(locale => locale.Country == item.Country).ToList();

                created.Add(gCountry);
            }

            // Sorting ascending by locale count and then reversing gives descending order; for
            // example, counts 3, 1, 5 become 1, 3, 5 and then 5, 3, 1. List.Sort is unstable, so
            // countries with equal counts have no fixed order.
            created.Sort((c1, c2) => c1.GameLocales.Count().CompareTo(c2.GameLocales.Count()));
            created.Reverse();
            Countries = created;
        }
    }
}
