/*
 * Wraps the one in-app upgrade product. IsUpgraded asks the billing store whether the product is
 * recorded as bought, and Upgrade runs the purchase and shows a success or failure alert.
 */
using Acr.UserDialogs;
using Android.App;
using CalreRo.Common;
using Stubs.Billing;

namespace CalreRo.Droid
{
    /// <summary>
    /// The app's upgrade, bought through Google Play billing.
    /// </summary>
    public class BillingWrapper
    {
        /// <summary>
        /// The activity that the purchase flow is started from.
        /// </summary>
        private readonly Activity activity;

        public BillingWrapper(Activity activity)
        {
            this.activity = activity;
        }

        public bool IsUpgraded
        {
            // This is asked afresh on each read, and nothing is cached in this class.
            get { return GooglePlayBilling.IsPurchased(Constants.INAPP_PURCHASE_PRODUCT_IP_DROID); }
        }

        /// <summary>
        /// Starts the purchase and tells the user how it ended.
        /// </summary>
        public async void Upgrade()
        {
            // Any answer but Ok, including Unpaid, falls through to the failure alert.
            var response = await GooglePlayBilling.PurchaseAsync(activity, Constants.INAPP_PURCHASE_PRODUCT_IP_DROID);
            if (response == BillingResponse.Ok)
            {
                await UserDialogs.Instance.AlertAsync("The upgrade is unlocked.", Constants.UPGRADE_APP_SUCCESS_TITLE, Constants.BUTTON_OKAY);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("The purchase was not completed.", Constants.UPGRADE_APP_ERROR_TITLE, Constants.BUTTON_OKAY);
            }
        }
    }
}
