/*
 * Checks the app's rules below the screen level in three classes. FeedTests cover how countries
 * are grouped and ordered, reloading only a changed feed file, the saved-region check, number
 * scrubbing and currency conversion. LoadingTests cover the failure messages of the loader,
 * sign-in and DownloadHelper, using a local HttpListener and free loopback ports. PlayTests cover
 * pick counting, zero padding called through reflection, alert thresholds and the grouping of the
 * alerts list; most tests build pages or models directly instead of going through the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using CalreRo.Common;
using CalreRo.Interfaces;
using CalreRo.Model;
using CalreRo.Model.Azure;
using CalreRo.PageModel;
using CalreRo.Shared;
using Microsoft.WindowsAzure.MobileServices;
using MobileServices.Backend;
using Stubs.Billing;
using Stubs.Device;
using Xamarin.Forms;
using Xunit;

namespace CalreRo.Tests
{
    /// <summary>
    /// The feed: countries from the XML, the checksum, the saved region, and how numbers are shown.
    /// </summary>
    public class FeedTests : OnThePhone
    {
        [Fact]
        public async Task Countries_AreGroupedRenamedAndOrderedByStateCount_AndAnUnchangedFileIsSkipped()
        {
            Start();
            var countries = XmlHelper.Instance.Countries;
            // Countries are ordered by state count, so the United States with three states
            // precedes Canada.
            Assert.Equal(new[] { "United States", "Canada" }, countries.Select(c => c.Country));
            Assert.Equal(new[] { "California", "New York", "Texas" }, countries[0].GameLocales.Select(l => l.StateName));

            // Reinitialising over an unchanged file keeps the very same list instance.
            await XmlHelper.Instance.InitializeAsync(true);
            Assert.Same(countries, XmlHelper.Instance.Countries);

            var file = Path.Combine(DataFolder, "LocalStorage", Constants.XML_DOCUMENT_FOLDER, Constants.XML_DOCUMENT_LOTTERIES);
            // Changing the file forces a reparse, and "U.S.A." is merged into one country: 3 US
            // plus 2 Canadian states give 5 locales.
            File.WriteAllText(file, File.ReadAllText(file).Replace("country=\"Canada\"", "country=\"U.S.A.\""));
            await XmlHelper.Instance.InitializeAsync(true);
            Assert.Equal(5, XmlHelper.Instance.Countries.Single().GameLocales.Count());
        }

        [Fact]
        public void UserSelectedValidGameId_NeedsASavedStateOfTheSavedCountry()
        {
            Start();
            Assert.False(XmlHelper.Instance.UserSelectedValidGameId());

            Settings.SelectedGameCountry = "United States";
            // The lowercase "tx" is still accepted, so the state match ignores case.
            Settings.SelectedGameState = "tx";
            Assert.True(XmlHelper.Instance.UserSelectedValidGameId());

            // ON is not a state of the saved United States, so the check fails.
            Settings.SelectedGameState = "ON";
            Assert.False(XmlHelper.Instance.UserSelectedValidGameId());
        }

        [Theory]
        [InlineData("01-02-05-41-44", "1 2 5 41 44")]
        [InlineData("01-02-05-41-44, Mega Ball: 05", "1 2 5 41 44, Mega Ball: 5")]
        [InlineData("1-2-3", "1 2 3")]
        [InlineData("B05-I17-N33-G50-O62", "B5 I17 N33 G50 O62")]
        [InlineData("Red-Blue", "Red Blue")]
        public void ScrubbedNumbers_DropLeadingZerosForEachShape(string numbers, string scrubbed)
        {
            // Each number loses its leading zeros, a letter prefix stays (B05 becomes B5), words
            // stay, and dashes become spaces.
            Assert.Equal(scrubbed, new Game { LastNumbers = numbers }.ScrubbedNumbers);
        }

        [Fact]
        public void DecimalConverter_ShowsCurrency_AndReadsTypedAmountsBack()
        {
            var converter = new DecimalConverter();
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Under de-DE the amount must survive the round trip whatever format it is shown in.
            Assert.Equal(1500000m, converter.ConvertBack(converter.Convert(1500000m, typeof(string), null, CultureInfo.CurrentCulture), typeof(string), null, CultureInfo.CurrentCulture));

            CultureInfo.CurrentCulture = new CultureInfo("en-US");

            Assert.Equal("$1,500,000", converter.Convert(1500000m, typeof(string), null, CultureInfo.CurrentCulture));
            // Non-decimal values pass through unchanged; ConvertBack drops the cents of
            // 1,500,000.75 and returns unparsable "$" as it stands.
            Assert.Equal("text", converter.Convert("text", typeof(string), null, CultureInfo.CurrentCulture));
            Assert.Equal(1500000m, converter.ConvertBack("$1,500,000.75", typeof(string), null, CultureInfo.CurrentCulture));
            Assert.Equal("$", converter.ConvertBack("$", typeof(string), null, CultureInfo.CurrentCulture));
        }

        [Fact]
        public void DialogKeys_AreKeptApart()
        {
            // Setting one dialog flag must leave another unset, which holds only if they use
            // different keys.
            Settings.DialogProbablePicksDisplayed = true;
            Assert.False(Settings.DialogJackpotAlertsDisplayed);
        }
    }

    /// <summary>
    /// Loading the feed and signing in: the messages of each failure.
    /// </summary>
    public class LoadingTests : OnThePhone
    {
        [Fact]
        public void Loader_ReportsAServerError()
        {
            // Failing makes the backend answer with a server error, shown with Retry.
            MobileBackend.Failing = true;
            var screen = Start();
            Assert.Contains("An internal server error occurred.", screen);
            Assert.Contains("[Retry]", screen);
        }

        [Fact]
        public async Task Loader_ClearsASignInThatTheBackendNoLongerAccepts()
        {
            Start();
            Assert.True(await DependencyService.Get<IPlatformAuth>().AuthorizeAsync(MobileServiceAuthenticationProvider.Google));
            // Removing the backend token file makes the cached token unknown, so the next start
            // reports an expired session and clears the cached sign-in.
            File.Delete(Path.Combine(DataFolder, "Backend", "tokens.json"));

            Assert.Contains("Your session has expired.", Start());
            Assert.Null(App.AuthenticatedUser);
            Assert.False(DependencyService.Get<IPlatformAuth>().LoadCachedAuthorization());
        }

        [Fact]
        public async Task DownloadHelper_ReportsNoNetworkAndAnUnreachableFeed()
        {
            Start();
            var failures = new List<string>();
            var helper = new DownloadHelper();
            helper.DownloadFailed += e => failures.Add(e.Message);
            // A loopback address on a port with no listener, so the connection is refused.
            var unreachable = "http://" + IPAddress.Loopback + ":" + FreePort() + "/lotteries.xml";

            // The first call fails to connect; in airplane mode the second reports
            // NetworkUnreachable, and the list keeps the call order.
            await helper.CreateDownloadTaskAsync(unreachable);
            Phone.AirplaneMode = true;
            await helper.CreateDownloadTaskAsync(unreachable);

            Assert.Equal(new[] { "Unable to connect to remote server.", Constants.NetworkUnreachable }, failures);
        }

        [Fact]
        public async Task DownloadHelper_StopsAFeedPastTheClientsBufferSize_AndKeepsTheStoredOne()
        {
            Start();
            var file = Path.Combine(DataFolder, "LocalStorage", Constants.XML_DOCUMENT_FOLDER, Constants.XML_DOCUMENT_LOTTERIES);
            var stored = File.ReadAllText(file);
            var port = FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add("http://" + IPAddress.Loopback + ":" + port + "/");
            server.Start();
            _ = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                // The response is the stored feed plus 2 * 1024 * 1024 = 2,097,152 spaces, enough
                // to pass the client's buffer size.
                var body = System.Text.Encoding.UTF8.GetBytes(stored + new string(' ', 2 * 1024 * 1024));
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            });
            var failures = new List<string>();
            var helper = new DownloadHelper();
            helper.DownloadFailed += e => failures.Add(e.Message);

            await helper.CreateDownloadTaskAsync("http://" + IPAddress.Loopback + ":" + port + "/lotteries.xml");

            // The oversized download is reported as a connection failure, and the stored file
            // stays unchanged.
            Assert.Equal(new[] { "Unable to connect to remote server." }, failures);
            Assert.Equal(stored, File.ReadAllText(file));
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system choose a free port, which is read back and released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void SignIn_ThatFails_LeavesTheUserSignedOutOnThePage()
        {
            OpenResults(Ontario);
            Assert.False(DependencyService.Get<IPlatformAuth>().LoadCachedAuthorization());

            // Failing is set only after the Game Log visit, so just the Google sign-in fails and
            // the game page stays with the user signed out.
            Do("row 1", "tap Game Log", "back", "tap Play Log");
            MobileBackend.Failing = true;
            var screen = Do("tap Google");
            Assert.Contains("[Random]", screen);
            Assert.Null(App.AuthenticatedUser);
        }
    }

    /// <summary>
    /// Picks, upgrade checks, alerts and their list.
    /// </summary>
    public class PlayTests : OnThePhone
    {
        [Fact]
        public async Task Unpaid_SavesNeitherAPickNorAnAlert()
        {
            OpenResults(Ontario);
            // Without a purchase the save after sign-in shows the upgrade prompt, and the upgrade
            // itself fails.
            var screen = Do("row 1", "slide 1", "tap Random", "tap Okay", "tap Okay", "hold 1 Save", "tap Google");
            Assert.Contains(Constants.UPGRADE_APP_TITLE, screen);
            Assert.Contains(Constants.UPGRADE_APP_ERROR_TITLE, Do("tap Upgrade Now"));

            // Saving an alert is blocked the same way; Maybe Later returns to the entry, and both
            // tables stay empty.
            screen = Do("tap Okay", "back", "tap Set Alert", "tap Okay", "tap Save");
            Assert.Contains(Constants.UPGRADE_APP_TITLE, screen);
            Assert.Contains("entry:", Do("tap Maybe Later"));

            Assert.Empty(await App.MobileService.GetTable<UserHistory>().Where(h => true).ToListAsync());
            Assert.Empty(await App.MobileService.GetTable<UserAlert>().Where(a => true).ToListAsync());
        }

        [Fact]
        public void SingleGamePicks_NeitherCountNorOfferTheUpgrade()
        {
            OpenResults(Ontario);
            // With one game played, repeated Random picks never mention premium and leave
            // PickerCount at 0.
            var screen = Do("row 1", "slide 1", "tap Random", "tap Okay", "tap Okay", "back", "tap Random", "back", "tap Random");
            Assert.Contains("1. Pick #1", screen);
            Assert.DoesNotContain("premium", screen);
            Assert.Equal(0, Settings.PickerCount);
        }

        [Fact]
        public void ApplyZeroPadding_PadsOnlySingleDigitMainNumbers()
        {
            var list = new List<Ball[]>
            {
                new[] { new Ball { BallType = "", Pick = "7" }, new Ball { BallType = "", Pick = "12" }, new Ball { BallType = "Mega Ball", Pick = "3" } }
            };
            // The private static method is called through reflection and changes the arrays in
            // place.
            typeof(ActionsPageModel).GetMethod("ApplyZeroPadding", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { list });

            // Only main balls with an empty type are padded: "7" becomes "07", "12" stays, and the
            // Mega Ball "3" stays.
            Assert.Equal(new[] { "07", "12", "3" }, list[0].Select(b => b.Pick));
        }

        [Fact]
        public void TriggerAmount_ReadsTheShownAmount_IsZeroForUnparsableText_AndCappedWhenItOverflows()
        {
            // The en-US culture lets "$" and commas be parsed.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            App.AuthenticatedUser = new MobileServiceUser("sid:someone");
            var game = new GameResult(new Game { GameId = "201", GameName = "Lotto 6/49", LastNumbers = "01-02-03", Jackpot = "5000000" }, new GameLocale(), 0);
            var model = new AlertsPageModel(game);

            model.TriggerAmount = "$1,500,000";
            // Text that does not parse gives 0, and 99999999999 is capped at 999999999.
            Assert.Equal(1500000, model.Alert.Threshold);

            model.TriggerAmount = "lots";
            Assert.Equal(0, model.Alert.Threshold);

            model.TriggerAmount = "99999999999";
            Assert.Equal(999999999, model.Alert.Threshold);
        }

        [Fact]
        public async Task AlertsList_GroupsByState_WithMultiStateGamesTogether_AndNamesNoUnknownGame()
        {
            Start();
            await DependencyService.Get<IPlatformAuth>().AuthorizeAsync(MobileServiceAuthenticationProvider.Twitter);
            var table = AzureServices.Instance.AlertsService.Table;
            // The alerts are inserted straight into the backend table, one of them with the
            // unknown game id 999.
            foreach (var alert in new[] { new UserAlert { GameId = "130" }, new UserAlert { GameId = "101" }, new UserAlert { GameId = "999" } })
            {
                alert.ProviderId = App.AuthenticatedUser.UserId;
                await table.InsertAsync(alert);
            }

            var model = new AlertsListPageModel();
            await model.Init();

            // The unknown game forms a group with a null key and an empty name, and that group
            // comes first.
            Assert.Equal(new[] { null, "Multi-State", "Texas" }, model.Alerts.Select(g => g.Key));
            Assert.Equal(new[] { "", "Powerball", "Lotto Texas" }, model.Alerts.Select(g => g.Single().GameName));
        }
    }
}
