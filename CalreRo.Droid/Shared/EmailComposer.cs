/*
 * Starts the device's send activity with the recipient, subject and body filled in, and the user
 * finishes and sends the mail.
 */
using Android.Content;
using CalreRo.AppRater.Abstractions;
using Xamarin.Forms;

namespace CalreRo.Shared
{
    /// <summary>
    /// Hands an email to the device's mail app.
    /// </summary>
    public class EmailComposer : IEmailComposer
    {
        public void SendEmail(string toAddress, string subject, string body)
        {
            var intent = new Intent(Intent.ActionSend);
            // The message/rfc822 type narrows the choice to mail apps.
            intent.SetType("message/rfc822");
            intent.PutExtra(Intent.ExtraEmail, new[] { toAddress });
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, body);
            Forms.Context.StartActivity(intent);
        }
    }
}
