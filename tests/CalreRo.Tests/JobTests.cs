/*
 * Drives the app through the phone's text commands ("tap", "row", "hold", "slide", "pull", "back",
 * "wait", "type") and checks the returned screen text, the saved settings, the backend tables or
 * the recorded activities. Each test gets a new instance and so a fresh data folder; a region or
 * sign-in survives only between Start calls inside one test. Region rows come from the base class
 * constants. Tests that save picks or alerts record a purchase first, because unpaid users get the
 * upgrade prompt instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using CalreRo.Common;
using CalreRo.Model.Azure;
using CalreRo.Pages;
using MobileServices.Backend;
using Stubs.Billing;
using Stubs.Device;
using Stubs.Push;
using Xamarin.Forms;
using Xunit;

namespace CalreRo.Tests
{
    /// <summary>
    /// One test for each job of the app, driven from the start as a user would.
    /// </summary>
    public class JobTests : OnThePhone
    {
        [Fact]
        public void Start_LoadsTheFeedAndOffersContinue_ThenOpensTheSavedRegionByItself()
        {
            // With no saved region the first start page offers Continue instead of opening
            // results.
            Assert.Contains("[Continue]", Start());

            // The first Continue opens the region list, row 2 picks Ontario under the Canada
            // header, and the second Continue saves it.
            Do("tap Continue", "row " + Ontario, "tap Continue");

            // Start clears the signed-in user and the loader and helper singletons, so Ontario can
            // only come back from what was saved to the data folder.
            var screen = Start();
            Assert.Contains("== Ontario ==", screen);
            Assert.Contains("Lotto 6/49", screen);
        }

        [Fact]
        public void LoadError_ShowsTheMessageAndRetry_WhichLoadsAgain()
        {
            // Airplane mode makes the network service report NotReachable, so loading fails before
            // the page can offer Continue.
            Phone.AirplaneMode = true;
            var screen = Start();
            Assert.Contains("No network connection.", screen);
            Assert.DoesNotContain("[Continue]", screen);

            // Retry starts a new load, which succeeds once the connection is back.
            Phone.AirplaneMode = false;
            Assert.Contains("[Continue]", Do("tap Retry"));
        }

        [Fact]
        public void Legal_OpensFromTheStartPage()
        {
            Start();
            var screen = Do("tap Legal");
            Assert.Contains("== Legal ==", screen);
            Assert.Contains("information only", screen);
        }

        [Fact]
        public void Legal_TappedWhileTheFeedLoads_LeavesTheStartPageToOfferContinue()
        {
            // While the feed is held the backend does not answer it, so the start page stays in
            // its loading state.
            MobileBackend.FeedHeld = true;
            Assert.DoesNotContain("[Continue]", Start());

            // The feed arrives while Legal is on top.
            Do("tap Legal");
            MobileBackend.FeedHeld = false;
            // SpinUntil polls for up to 30 seconds until the helper holds parsed countries; "wait
            // 0" then lets the screen catch up while Legal is still on top.
            Assert.True(SpinWait.SpinUntil(() => XmlHelper.Instance.Countries.Count > 0, 30000));
            Do("wait 0");

            // With the feed held again, going back shows no Continue yet; once released, polling
            // with "wait 0" must reach a screen with Continue within 30 seconds.
            MobileBackend.FeedHeld = true;
            Assert.DoesNotContain("[Continue]", Do("back"));
            MobileBackend.FeedHeld = false;
            Assert.True(SpinWait.SpinUntil(() => Do("wait 0").Contains("[Continue]"), 30000));
        }

        [Fact]
        public void ChooseRegion_GroupsStatesByCountry_AndContinueSavesAndOpensIt()
        {
            Start();
            var screen = Do("tap Continue");
            // Rows number headers and states together: Canada is row 1, its states follow, and the
            // United States header is row 4, which gives California 5 and Texas 7.
            Assert.Contains("1. == Canada ==", screen);
            Assert.Contains("4. == United States ==", screen);

            screen = Do("row " + Texas, "tap Continue");
            Assert.Contains("== Texas ==", screen);
            // Continue stores the country by name and the state by its code.
            Assert.Equal("United States", Settings.SelectedGameCountry);
            Assert.Equal("TX", Settings.SelectedGameState);
        }

        [Fact]
        public void ChooseRegionOnWindowsPhone_HasOneTabPerCountry()
        {
            Start();
            // The Windows Phone region page is pushed on the main thread; "wait 0" returns the
            // screen once it is shown.
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(new LottoSelectionWinPhonePage(false)));
            var screen = Do("wait 0");
            // Asterisks are removed before matching so a marked tab label still matches.
            Assert.Contains("[United States]", screen.Replace("*", ""));
            Assert.Contains("[Canada]", screen.Replace("*", ""));

            // Inside the Canada tab, row 1 leads to Ontario.
            screen = Do("tap Canada", "row 1", "tap Continue");
            Assert.Contains("== Ontario ==", screen);
        }

        [Fact]
        public void Results_ShowTheRegionsGames_PullReloadsTheFeed_AndSetupChangesTheRegion()
        {
            var screen = OpenResults(California);
            Assert.Contains("1. Powerball Jackpot $40,000,000 | 13 21 35 37 39, Powerball: 23", screen);
            Assert.Contains("3. Daily 3 | 1 2 3", screen);

            // Deleting the cached feed folder and pulling must download the lotteries file again,
            // and no refreshing marker may remain when the pull returns.
            var feed = Path.Combine(DataFolder, "LocalStorage", Constants.XML_DOCUMENT_FOLDER);
            Directory.Delete(feed, true);
            screen = Do("pull");
            Assert.True(File.Exists(Path.Combine(feed, Constants.XML_DOCUMENT_LOTTERIES)));
            Assert.DoesNotContain("(refreshing)", screen);

            // Setup reopens the region list, and choosing Texas replaces the saved region.
            screen = Do("tap Setup", "row " + Texas, "tap Continue");
            Assert.Contains("== Texas ==", screen);
            Assert.Contains("Lotto Texas", screen);
        }

        [Fact]
        public void Share_SendsTheInvitationBySms()
        {
            OpenResults(Ontario);
            Do("tap Share");

            // Share starts a view intent with the SMS mime type and the invitation in the sms_body
            // extra, recorded in StartedActivities.
            var intent = Phone.StartedActivities.Last();
            Assert.Equal(Intent.ActionView, intent.Action);
            Assert.Equal("vnd.android-dir/mms-sms", intent.Type);
            Assert.Contains("Lucky 4 You Lotto", intent.GetStringExtra("sms_body"));
        }

        [Fact]
        public void GameActions_OpenForTheTappedGame_AndThePlayCountIsKept()
        {
            OpenResults(Ontario);
            var screen = Do("row 2");
            Assert.Contains("Lotto Max", screen);
            // The game page shows the toolbar actions and a slider whose default is 5 within
            // 1..10.
            Assert.Contains("toolbar: [Set Alert] [Play Log] [Game Log]", screen);
            Assert.Contains("slider: 5 (1..10)", screen);

            // Leaving the page stores the slider value as DefaultGameDrawCount, and reopening the
            // game reads it back as "Play 3 Games".
            Do("slide 3", "back");
            Assert.Equal(3d, Settings.DefaultGameDrawCount);
            Assert.Contains("Play 3 Games", Do("row 2"));
        }

        [Fact]
        public void Picks_OnePerGamePlayed_AndTheFreeMultiGameUsesCountDown()
        {
            OpenResults(Ontario);
            Do("row 1", "slide 3", "tap Random");
            var screen = Do("tap Okay");
            // Three games played give picks 1 to 3 and no fourth.
            Assert.Contains("3. Pick #3 |", screen);
            Assert.DoesNotContain("4. Pick", screen);
            Assert.Contains("Long-press", screen);

            // After the multi-game pick, Probable warns how many free uses remain.
            screen = Do("tap Okay", "back", "tap Probable", "tap Okay");
            Assert.Contains("only be able to use 1 more time", screen);

            // Once the free uses are gone Random is blocked, Upgrade Now fails because billing has
            // no purchase, and the counter stands at 3.
            screen = Do("tap Maybe Later", "back", "tap Random");
            Assert.Contains("not available without upgrading", screen);
            Assert.Contains("Upgrade Error", Do("tap Upgrade Now"));
            Assert.Equal(3, Settings.PickerCount);
        }

        [Fact]
        public async Task PlayHistory_SavesTheChosenPickAfterSignIn_ListsItAndDeletesIt()
        {
            // The recorded purchase lets the save go through.
            GooglePlayBilling.RecordPurchase(Constants.INAPP_PURCHASE_PRODUCT_IP_DROID);
            OpenResults(Ontario);
            var picks = Do("row 1", "tap Random", "tap Okay", "tap Okay");
            // Takes row 2, keeps the text after " | " and cuts it at the "  [" hint, so a line "
            // 2. Pick #2 | 1 2 3  [hold: Save]" yields "1 2 3".
            var chosen = Row(picks, 2).Split(" | ")[1].Split("  [")[0];

            // The first hold asks for sign-in, Google signs in, and the second hold saves, leaving
            // exactly one history row in the backend.
            Do("hold 2 Save", "tap Google", "hold 2 Save");
            Assert.Single(await App.MobileService.GetTable<UserHistory>().Where(h => true).ToListAsync());

            var screen = Do("tap Play Log");
            Assert.Contains(chosen + "  [hold: Delete]", screen);

            // Delete asks for confirmation; Yes empties both the list and the backend table.
            screen = Do("hold 1 Delete", "tap Yes");
            Assert.Contains("No history found.", screen);
            Assert.Empty(await App.MobileService.GetTable<UserHistory>().Where(h => true).ToListAsync());
        }

        [Fact]
        public void GameLog_ListsThePastDrawsNewestFirst_WhenSignedOut()
        {
            OpenResults(Ontario);
            var screen = Do("row 1", "tap Game Log");
            // Draws are numbered newest first, and row 12 shows at least twelve past draws are
            // listed without a sign-in.
            Assert.Contains("1. Sat Dec 12 2026 | 2 10 16 17 18 39", screen);
            Assert.Contains("12. Wed Nov 4 2026", screen);
        }

        [Fact]
        public async Task JackpotAlert_SavesTheTypedThreshold_WhichComesBackNextTime()
        {
            GooglePlayBilling.RecordPurchase(Constants.INAPP_PURCHASE_PRODUCT_IP_DROID);
            OpenResults(Ontario);
            // Set Alert needs a sign-in first; the entry then starts at $5,000,000.
            var screen = Do("row 1", "tap Set Alert", "tap Facebook", "tap Okay");
            Assert.Contains("entry: \"$5,000,000\"", screen);

            // The typed text is parsed to 2000000 and saved with the game id of Ontario's row 1
            // and the signed-in user's id.
            Do("type $2,000,000", "tap Save");
            var alert = Assert.Single(await App.MobileService.GetTable<UserAlert>().Where(a => true).ToListAsync());
            Assert.Equal(2000000, alert.Threshold);
            Assert.Equal("201", alert.GameId);
            Assert.Equal(App.AuthenticatedUser.UserId, alert.ProviderId);

            // Reopening Set Alert loads the saved threshold into the entry.
            Assert.Contains("entry: \"$2,000,000\"", Do("tap Set Alert"));
        }

        [Fact]
        public async Task AlertsList_GroupsTheUsersAlertsByState_AndDeletesOne_WhichSaveStoresAgain()
        {
            GooglePlayBilling.RecordPurchase(Constants.INAPP_PURCHASE_PRODUCT_IP_DROID);
            OpenResults(California);
            Do("row 1", "tap Set Alert", "tap Twitter", "tap Okay", "tap Save", "tap Set Alert");
            var screen = Do("tap Alerts");
            // Powerball is listed under a Multi-State header rather than under California.
            Assert.Contains("1. == Multi-State ==", screen);
            Assert.Contains("2. Powerball | $40,000,000  [hold: Delete]", screen);

            // Deleting the only alert leaves the empty message; going back and saving from the
            // alert page inserts it again.
            screen = Do("tap Okay", "hold 2 Delete");
            Assert.Contains("No alerts found.", screen);

            Do("back", "tap Save");
            Assert.Single(await App.MobileService.GetTable<UserAlert>().Where(a => true).ToListAsync());
        }

        [Fact]
        public void SignIn_IsCachedForTheNextStart_AndLogoutEndsIt()
        {
            OpenResults(Ontario);
            Do("row 1", "tap Play Log", "tap Google");
            // Signing in registers for push with the user id among the tags.
            var user = App.AuthenticatedUser.UserId;
            Assert.Contains(user, NotificationHub.Registrations.Single().Tags);

            // Start sets AuthenticatedUser to null, so the same id afterwards must come from the
            // cached sign-in.
            Start();
            Assert.Equal(user, App.AuthenticatedUser.UserId);

            // Logout clears the user and the push registrations, and the next start finds no
            // cached sign-in.
            Do("tap Setup", "tap Options", "tap Logout", "tap Yes");
            Assert.Null(App.AuthenticatedUser);
            Assert.Empty(NotificationHub.Registrations);
            Start();
            Assert.Null(App.AuthenticatedUser);
        }

        [Fact]
        public void RateAndFeedback_OpenTheStorePageOrAnEmail()
        {
            OpenResults(Ontario);
            // After signing in, the two backs return to the results page, where Setup opens the
            // options.
            Do("row 1", "tap Play Log", "tap Google", "back", "back", "tap Setup");

            Do("tap Options", "tap Rate / Feedback", "tap Rate 5 Stars");
            Assert.Equal("market://details?id=com.dravador.CalreRo", Phone.StartedActivities.Last().Data.ToString());

            // No Thanks declines the rating prompt, after which Give Feedback sends an email
            // intent to FEEDBACK_EMAIL.
            Do("tap Options", "tap Rate / Feedback", "tap No Thanks", "tap Give Feedback");
            var email = Phone.StartedActivities.Last();
            Assert.Equal(Intent.ActionSend, email.Action);
            Assert.Equal(new[] { Constants.FEEDBACK_EMAIL }, email.GetStringArrayExtra(Intent.ExtraEmail));
        }

        [Fact]
        public void Upgrade_TheUpsaleComesDaysAfterTheFirstStart_AndBillingAnswersUnpaid()
        {
            OpenResults(Ontario);
            // The first start sets the upsale date between UPSALE_DAYS - 1 and UPSALE_DAYS days
            // ahead, so no dialog appears within 30 seconds.
            Assert.InRange(Settings.DialogUpsaleTriggerDate.Value, DateTime.Now.AddDays(Constants.UPSALE_DAYS - 1), DateTime.Now.AddDays(Constants.UPSALE_DAYS));
            Assert.DoesNotContain("Get Even Luckier", Do("wait 30"));

            // A date one minute in the past makes the dialog appear after a restart; Unlock fails,
            // nothing is purchased, and the dialog is marked as shown.
            Settings.DialogUpsaleTriggerDate = DateTime.Now.AddMinutes(-1);
            Start();
            Assert.Contains("Get Even Luckier", Do("wait 30"));
            Assert.Contains("Upgrade Error", Do("tap Unlock Now"));
            Assert.False(GooglePlayBilling.IsPurchased(Constants.INAPP_PURCHASE_PRODUCT_IP_DROID));
            Assert.True(Settings.DialogUpsaleDisplayed);
        }

        private static string Row(string screen, int row)
        {
            // The trailing ". " keeps row 1 from matching a line "  12. "; First throws when no
            // line has the row.
            return screen.Split('\n').First(line => line.StartsWith("  " + row + ". "));
        }
    }
}
