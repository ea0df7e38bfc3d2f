/*
 * Gives shared code the in-app upgrade status and purchase by forwarding to the billing wrapper
 * held by MainActivity.App.
 */
using CalreRo.Interfaces;
using CalreRo.Droid;

namespace CalreRo.Shared
{
    public class UpgradeManager: IAppUpgrade
    {
        public UpgradeManager()
        {
        }

        public bool IsUpgraded()
        {
            return MainActivity.App.BillingWrapper.IsUpgraded;
        }
        public void Upgrade()
        {
            MainActivity.App.BillingWrapper.Upgrade();
        }
        public bool CanMakePayments()
        {
            // Reports payments as possible without any check.
            return true;
        }
        public void RestorePurchases()
        {}
    }
}
