/*
 * Contract for an in-app upgrade purchase: buying it, checking its status, checking payment
 * availability and restoring purchases.
 */
namespace CalreRo.Interfaces
{
    public interface IAppUpgrade
    {
        void Upgrade();

        bool IsUpgraded();

        bool CanMakePayments();

        void RestorePurchases();
    }
}
