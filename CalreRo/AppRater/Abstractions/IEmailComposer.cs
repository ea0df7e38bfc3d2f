/*
 * Contract for sending an email, given a recipient address, a subject and a body.
 */
namespace CalreRo.AppRater.Abstractions
{
    public interface IEmailComposer
    {
        void SendEmail(string toAddress, string subject, string body);
    }
}
