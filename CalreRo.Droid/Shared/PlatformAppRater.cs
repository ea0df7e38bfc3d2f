using Android.Content;
using CalreRo.AppRater.Abstractions;
using Xamarin.Forms;

namespace CalreRo.Shared
{
    /// <summary>
    /// Opens the app's page in the store.
    /// </summary>
    public class PlatformAppRater : IAppRater
    {
        public void RateApp(string id)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + id));
            Forms.Context.StartActivity(intent);
        }
    }
}
