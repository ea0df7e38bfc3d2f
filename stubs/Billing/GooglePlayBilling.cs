// Stand-in for Google Play billing (in-app purchases): nothing can be bought here. A purchase
// always answers unpaid; only a test's own call to RecordPurchase records one, in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Newtonsoft.Json;

namespace Stubs.Billing
{
    /// <summary>The answer of a purchase flow.</summary>
    public enum BillingResponse
    {
        Ok,
        Unpaid
    }

    public static class GooglePlayBilling
    {
        private static readonly object Gate = new object();

        /// <summary>True when a purchase of the product is recorded.</summary>
        public static bool IsPurchased(string productId)
        {
            return Purchases().Contains(productId);
        }

        /// <summary>The purchase flow: no payment is taken, so it answers unpaid and records nothing.</summary>
        public static async Task<BillingResponse> PurchaseAsync(Context context, string productId)
        {
            await Task.Yield();
            return IsPurchased(productId) ? BillingResponse.Ok : BillingResponse.Unpaid;
        }

        /// <summary>Records a purchase. For tests only: the app never calls it.</summary>
        public static void RecordPurchase(string productId)
        {
            lock (Gate)
            {
                var purchases = Purchases();
                purchases.Add(productId);
                File.WriteAllText(DataFolder.File("billing_purchases.json"), JsonConvert.SerializeObject(purchases));
            }
        }

        private static HashSet<string> Purchases()
        {
            lock (Gate)
            {
                var path = DataFolder.File("billing_purchases.json");
                return File.Exists(path)
                    ? JsonConvert.DeserializeObject<HashSet<string>>(File.ReadAllText(path))
                    : new HashSet<string>();
            }
        }
    }
}
