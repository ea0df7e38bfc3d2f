using Android.App;
using Android.OS;
using CalreRo.AppRater.Abstractions;
using CalreRo.Interfaces;
using CalreRo.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using XLabs.Platform.Services;

namespace CalreRo.Droid
{
    /// <summary>
    /// The launcher activity: registers the platform classes and loads the app.
    /// </summary>
    public class MainActivity : FormsApplicationActivity
    {
        /// <summary>
        /// The running activity.
        /// </summary>
        public static MainActivity App { get; private set; }

        public BillingWrapper BillingWrapper { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            DependencyService.Register<ICryptoUtils, Md5>();
            DependencyService.Register<IPlatformAuth, PlatformAuth>();
            DependencyService.Register<IGameLogService, GameLogService>();
            DependencyService.Register<IAppRater, PlatformAppRater>();
            DependencyService.Register<IEmailComposer, EmailComposer>();

            // XmlLoader adds handlers to each download helper it gets, so a new one is made per resolve.
            var container = new SimpleContainer();
            container.Register<INetwork>(new Network());
            container.Register<ISecureStorage>(new SecureStorage());
            container.Register<IDownloadHelper, DownloadHelper>();
            container.Register<IAppUpgrade>(new UpgradeManager());
            container.Register<ILuckyPhoneService>(new LuckyPhoneService());
            container.Register<IPushNotifications>(new PushNotifications());
            Resolver.SetResolver(container.GetResolver());

            App = this;
            BillingWrapper = new BillingWrapper(this);

            LoadApplication(new CalreRo.App());
        }
    }
}
