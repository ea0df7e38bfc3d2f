namespace CalreRo
{
    using System;
    
    using Xamarin.Forms;
    using CalreRo.Common;
    using Microsoft.WindowsAzure.MobileServices;
    using CalreRo.Interfaces;

    /// <summary>
    /// The app
    /// </summary>
    public class App : Application
    {
        #region Public Static Properties

        /// <summary>
        /// The MobileService
        /// </summary>
        public static MobileServiceClient MobileService = new MobileServiceClient(
            Constants.AZURE_ENDPOINT,
            Constants.AZURE_CLIENT_KEY
        );

        /// <summary>
        /// Gets or sets the AuthenticatedUser
        /// </summary>
        public static MobileServiceUser AuthenticatedUser
        {
            get
            {
                // The user is stored on the shared MobileService client, so assigning it here
                // changes the identity used by every later Azure call.
                return MobileService.CurrentUser;
            }

            set
            {
                MobileService.CurrentUser = value;
            }
        }

        #endregion

        #region Package Public Static Fields

        /// <summary>
        /// The IsInForeground
        /// </summary>
        public static bool IsInForeground;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the App class.
        /// </summary>
        public App()
        {
            // The upsale trigger date is set only once, on the first launch before the upsale
            // dialog has been shown. After that launch the stored date is left unchanged, so
            // restarting the app never pushes it back. For example, a first launch on the 10th
            // with UPSALE_DAYS = 2 sets the date to the 12th.
            if (!Settings.DialogUpsaleDisplayed)
            {
                if (!Settings.DialogUpsaleTriggerDate.HasValue)
                {
                    // DateTime.Now uses local time, so the trigger date is stored in local time as
                    // well.
                    Settings.DialogUpsaleTriggerDate = DateTime.Now.AddDays(Constants.UPSALE_DAYS);
                }
            }

            // The cached login is restored before the start page is built, so pages created
            // afterwards can see AuthenticatedUser. If no IPlatformAuth implementation is
            // registered, Get returns null and this call throws.
            DependencyService.Get<IPlatformAuth>().LoadCachedAuthorization();
            // The root page is replaced rather than pushed onto a stack, so the start page is the
            // first and only page in the navigation history.
            App.ShowStartPage();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Shows the start page
        /// </summary>
        public static void ShowStartPage()
        {
            var startPage = new Pages.StartPage();
            // The page is wrapped in a NavigationPage so it can later push the selection and legal
            // pages.
            Application.Current.MainPage = new NavigationPage(startPage);
        }

        /// <summary>
        /// Replaces the whole root with the results page, which drops the start page from
        /// navigation history so Back cannot return to the loading screen.
        /// </summary>
        public static void ShowGamePage()
        {
            var gamePage = new Pages.LottoResultsPage();
            Application.Current.MainPage = new NavigationPage(gamePage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// on start as a an override method
        /// </summary>
        protected override void OnStart()
        {
            // IsInForeground is a plain static field that is updated only by these three lifecycle
            // overrides.
            App.IsInForeground = true;
        }

        /// <summary>
        /// on sleep as a an override method
        /// </summary>
        protected override void OnSleep()
        {
            App.IsInForeground = false;
        }

        /// <summary>
        /// on resume as a an override method
        /// </summary>
        protected override void OnResume()
        {
            App.IsInForeground = true;
        }

        #endregion
    }
}
