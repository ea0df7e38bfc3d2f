/*
 * Opens an SMS composer prefilled with invitation text, on top of the platform phone service.
 */
using Xamarin.Forms;
using XLabs.Platform.Services;
using CalreRo.Interfaces;
using CalreRo.Shared;
using Android.Content;

namespace CalreRo.Shared
{
    public class LuckyPhoneService : PhoneService, ILuckyPhoneService
    {
        public LuckyPhoneService()
        {
        }

        public void SendInvitation(string body){
            Intent intent = new Intent(Intent.ActionView);
            intent.PutExtra("sms_body", body);
            // The MIME type selects the messaging app, which reads the text from the sms_body
            // extra.
            intent.SetType("vnd.android-dir/mms-sms");
            Forms.Context.StartActivity(intent);
        }
    }
}
