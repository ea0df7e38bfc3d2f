namespace CalreRo.Common
{
	using Xamarin.Forms;

	/// <summary>
	/// Constants
	/// </summary>
	public static class Constants
	{
		#region Public Properties

		/// <summary>
		/// The AZURE_ENDPOINT
		/// </summary>
		public static readonly string AZURE_ENDPOINT = "https://mobile-backend.example/";

		/// <summary>
		/// The AZURE_CLIENT_KEY
		/// </summary>
		public static readonly string AZURE_CLIENT_KEY = "YOUR_AZURE_CLIENT_KEY";

		/// <summary>
		/// The AZURE_NOTIF_HUB_ENDPOINT
		/// </summary>
		public static readonly string AZURE_NOTIF_HUB_ENDPOINT = "Endpoint=sb://notification-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";

		/// <summary>
		/// The AZURE_NOTIF_HUB_PATH
		/// </summary>
		public static readonly string AZURE_NOTIF_HUB_PATH = "l4ylhub";

		/// <summary>
		/// The AZURE_SERVICE_BUS
		/// </summary>
		public static readonly string AZURE_SERVICE_BUS = "l4ylhub-ns";

		/// <summary>
		/// The NOTIFICATION_HUB_TEMPLATE_NAME
		/// </summary>
		public static readonly string NOTIFICATION_HUB_TEMPLATE_NAME = "l4ylJackpot";

		/// <summary>
		/// The GOOGLE_SENDER_ID
		/// </summary>
		public static readonly string GOOGLE_SENDER_ID = "YOUR_GOOGLE_SENDER_ID";

		/// <summary>
		/// The WINDOWS_PHONE_MPNS_CN
		/// </summary>
		public static readonly string WINDOWS_PHONE_MPNS_CN = "mobile-app.example";

		/// <summary>
		/// The INAPP_PURCHASE_PRODUCT_ID_IOS
		/// </summary>
		public static readonly string INAPP_PURCHASE_PRODUCT_ID_IOS = "com.dravador.CalreRo.iap";

		/// <summary>
		/// The INAPP_PURCHASE_PRODUCT_ID_WP
		/// </summary>
		public static readonly string INAPP_PURCHASE_PRODUCT_ID_WP = "com.dravador.CalreRo.upgrade";

		/// <summary>
		/// The INAPP_PURCHASE_PRODUCT_IP_DROID
		/// </summary>
		public static readonly string INAPP_PURCHASE_PRODUCT_IP_DROID = "com.dravador.calrero.upgrade";

		/// <summary>
		/// The FEEDBACK_EMAIL
		/// </summary>
		public static readonly string FEEDBACK_EMAIL = "feedback@mail.example";

		/// <summary>
		/// The APP_NAME
		/// </summary>
		public static readonly string APP_NAME = "Lucky 4 You Lotto";

		/// <summary>
		/// The UPGRADE_APP_NO_PAYMENTS
		/// </summary>
		public static readonly string UPGRADE_APP_NO_PAYMENTS = "In-app purchases are not available on this device. Confirm that your app store settings are correct and try again.";        
        
        /// <summary>
		/// The UPGRADE_APP_MESSAGE
		/// </summary>
		public static readonly string UPGRADE_APP_MESSAGE = "You can unlock this feature with an in-app purchase. Why not upgrade and increase your chances of winning?";

		/// <summary>
		/// The UPGRADE_APP_DEFERRED_MESSAGE
		/// </summary>
		public static readonly string UPGRADE_APP_DEFERRED_MESSAGE = "Your purchase is in progress and is awaiting parental confirmation.";

		/// <summary>
		/// The UPGRADE_APP_TITLE
		/// </summary>
		public static readonly string UPGRADE_APP_TITLE = "Upgrade Required";

		/// <summary>
		/// The UPGRADE_APP_ERROR_TITLE
		/// </summary>
		public static readonly string UPGRADE_APP_ERROR_TITLE = "Upgrade Error";

		/// <summary>
		/// The UPGRADE_APP_SUCCESS_TITLE
		/// </summary>
		public static readonly string UPGRADE_APP_SUCCESS_TITLE = "Thank You!";

		/// <summary>
		/// The RATING_MESSAGE
		/// </summary>
		public static readonly string RATING_MESSAGE = "We'd love for you to give our app 5 stars. Showing us some love helps us to continue work on the app and make things even better!";

		/// <summary>
		/// The FEEDBACK_MESSAGE
		/// </summary>
		public static readonly string FEEDBACK_MESSAGE = "Sorry to hear that you didn't want to rate our app. Tell us about your experience or suggest how we can make it even better.";

		/// <summary>
		/// The UPSALE_DAYS
		/// </summary>
		public static readonly int UPSALE_DAYS = 2;

		/// <summary>
		/// The MAX_FREEBIE_COUNT
		/// </summary>
		public static readonly int MAX_FREEBIE_COUNT = 3;

		/// <summary>
		/// Gets the NavigationBarColor
		/// </summary>
		public static readonly Color NavigationBarColor = Color.FromRgb(201, 222, 224);

		/// <summary>
		/// Gets the BackgroundColor
		/// </summary>
		public static readonly Color BackgroundColor = Color.FromRgb(24, 133, 232);

		/// <summary>
		/// Gets the ListBackgroundColor
		/// </summary>
		public static readonly Color ListBackgroundColor = Color.FromRgb(97, 180, 255);

		/// <summary>
		/// Gets the TextColor
		/// </summary>
		public static readonly Color TextColor = Color.White;

		/// <summary>
		/// Gets the DarkTextColor
		/// </summary>
		public static readonly Color DarkTextColor = Color.FromRgb(20, 20, 20);

		/// <summary>
		/// Gets the RedBackgroundColor
		/// </summary>
		public static readonly Color RedBackgroundColor = Color.FromRgb(255, 59, 48);

		/// <summary>
		/// Gets the GreenBackgroundColor
		/// </summary>
		public static readonly Color GreenBackgroundColor = Color.FromRgb(11, 211, 24);

		/// <summary>
		/// Gets the FixedFontiOS
		/// </summary>
		public static readonly string FixedFontiOS = "CourierNewPS-BoldMT";

		/// <summary>
		/// Gets the FixedFontAndroid
		/// </summary>
		public static readonly string FixedFontAndroid = "monospace";

		/// <summary>
		/// Gets the FixedFontWinPhone
		/// </summary>
		public static readonly string FixedFontWinPhone = "Courier New";

		/// <summary>
		/// Gets the FontiOS
		/// </summary>
		public static readonly string FontiOS = "AvenirNextCondensed-Regular";

		/// <summary>
		/// Gets the FontAndroid
		/// </summary>
		public static readonly string FontAndroid = "sans-serif-condensed";

		/// <summary>
		/// Gets the FontWinPhone
		/// </summary>
		public static readonly string FontWinPhone = "Tahoma";

		/// <summary>
		/// The BUTTON_NO_THANKS
		/// </summary>
		public static readonly string BUTTON_NO_THANKS = "No Thanks";

		/// <summary>
		/// The BUTTON_RATE
		/// </summary>
		public static readonly string BUTTON_RATE = "Rate 5 Stars";

		/// <summary>
		/// The BUTTON_FEEDBACK
		/// </summary>
		public static readonly string BUTTON_FEEDBACK = "Give Feedback";

		/// <summary>
		/// The BUTTON_UPGRADE
		/// </summary>
		public static readonly string BUTTON_UPGRADE = "Upgrade Now";

		/// <summary>
		/// The BUTTON_MAYBE_LATER
		/// </summary>
		public static readonly string BUTTON_MAYBE_LATER = "Maybe Later";

		/// <summary>
		/// The BUTTON_CONTINUE
		/// </summary>
		public static readonly string BUTTON_CONTINUE = "Continue";

		/// <summary>
		/// The BUTTON_CANCEL
		/// </summary>
		public static readonly string BUTTON_CANCEL = "Cancel";

		/// <summary>
		/// The BUTTON_OKAY
		/// </summary>
		public static readonly string BUTTON_OKAY = "Okay";

		/// <summary>
		/// The four names below are login provider labels. Code that compares them with provider
		/// names depends on their exact spelling and case.
		/// </summary>
		public static readonly string Facebook = "Facebook";

		/// <summary>
		/// The label is compared as text, so "Google" and "google" do not match.
		/// </summary>
		public static readonly string Google = "Google";

		/// <summary>
		/// Login provider label, with the same exact-spelling rule as Facebook above.
		/// </summary>
		public static readonly string Microsoft = "Microsoft";

		/// <summary>
		/// Login provider label, with the same exact-spelling rule as Facebook above.
		/// </summary>
		public static readonly string Twitter = "Twitter";

		/// <summary>
		/// The strings below are dialog titles and messages about login, sessions and the network.
		/// They are shown to the user, so changing them changes what the user sees.
		/// </summary>
		public static readonly string AuthenticationTitle = "Login to use this feature.";

		/// <summary>
		/// Title for informational dialogs. ErrorDialogTitle below is the title for error dialogs.
		/// </summary>
		public static readonly string InfoDialogTitle = "Pro Tip";

		/// <summary>
		/// Title used for every error dialog, wherever the error comes from.
		/// </summary>
		public static readonly string ErrorDialogTitle = "Aw Snap!";

		/// <summary>
		/// Shown when there is no network connection, which is a different case from a failed
		/// server call.
		/// </summary>
		public static readonly string NetworkUnreachable = "No network connection.";

		/// <summary>
		/// Shown when a feature needs a login and no user is signed in.
		/// </summary>
		public static readonly string Unauthorized = "Please login before continuing.";

		/// <summary>
		/// Used when an earlier login is no longer valid, as distinct from Unauthorized, where the
		/// user never logged in.
		/// </summary>
		public static readonly string SessionExpired = "Your session has expired. Please login again.";

		/// <summary>
		/// The XML_DOCUMENT_FOLDER
		/// </summary>
		public static readonly string XML_DOCUMENT_FOLDER = "xml";

		/// <summary>
		/// The XML_DOCUMENT_LOTTERIES
		/// </summary>
		public static readonly string XML_DOCUMENT_LOTTERIES = "lotteries.xml";

		/// <summary>
		/// The XML_UPDATE_INTERVAL
		/// </summary>
		public static readonly int XML_UPDATE_INTERVAL = 1800;

		/// <summary>
		/// The GameColors
		/// </summary>
		public static readonly Color[] GameColors = new Color[] { 
			Color.FromRgb(255, 149, 0), 
			Color.FromRgb(255, 59, 48), 
			Color.FromRgb(52, 73, 94), 
			Color.FromRgb(0, 211, 24), 
			Color.FromRgb(74, 74, 74), 
			Color.FromRgb(0, 122, 255), 
			Color.FromRgb(255, 73, 129), 
			Color.FromRgb(198, 68, 252) };

		/// <summary>
		/// The GameColorTrangles
		/// </summary>
		public static readonly string[] GameColorTrangles = new string[] { 
			"triangle_orange.png", 
			"triangle_red.png", 
			"triangle_dark_blue.png", 
			"triangle_green.png", 
			"triangle_charcoal.png", 
			"triangle_blue.png", 
			"triangle_pink.png", 
			"triangle_purple.png" };

		#endregion

		#region Public Indexers

		/// <summary>
		/// Identifier of the app in the platform's store, chosen by Device.OS. Android gets the
		/// package name and iOS gets the App Store ID. Every other platform, Windows Phone
		/// included, gets an empty string, so callers must handle that case.
		/// </summary>
		public static string APP_ID
		{
			get
			{
				// Device.OS is read on each get rather than cached, so the value always matches
				// the platform the app is running on.
				if (Device.OS == TargetPlatform.Android)
				{
					return "com.dravador.CalreRo";
				}
				else if (Device.OS == TargetPlatform.iOS)
				{
					return "YOUR_APP_STORE_ID";
				}
				else
				{
					// An empty string rather than null lets callers test the length without a null
					// check.
					return string.Empty;
				}
			}
		}
		#endregion
	}
}
